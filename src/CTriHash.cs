/*
 * Keeps a string-keyed hash map whose values are IntArray lists of ints, storing all entries in
 * one slot array with separate chaining. hashTbl maps each bucket to the index of its first slot,
 * and each slot's nextItem links to the next slot in the same bucket. Unused slots are threaded
 * through the same field into a free list headed by FreeNdx. Index 0 ends both kinds of chain, so
 * no key is ever placed in slot 0. Lookups, adds and removes all go through GetSlotIndex, which
 * hashes the key, walks the bucket's chain and, when asked, takes a free slot and appends it to
 * that chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALSANO.FuzzyDupesNet
{
    internal class CTriHash
    {
        private const int DEFAULT_HASHSIZE = 1024;
        private const int DEFAULT_LISTSIZE = 2 * DEFAULT_HASHSIZE; // DEFAULT_HASHSIZE * 2
        private const int DEFAULT_CHUNKSIZE = 1024;
        /// <summary>
        /// Head of the free-slot list; 0 means the list is empty, and the next GetFreeSlot grows
        /// the table.
        /// </summary>
        private int FreeNdx;
        /// <summary>
        /// When true, keys are upper-cased before hashing and storing, so keys that differ only in
        /// case share one entry.
        /// </summary>
        public bool IgnoreCase;

        private SlotType[] slotTable;
        private int[] hashTbl;
        private int m_HashSize;
        private int m_ListSize;
        private int m_ChunkSize;
        /// <summary>
        /// Number of keys in use, not the number of values stored under them.
        /// </summary>
        private int m_Count;

        public int Count
        {
            get { return m_Count; }
        }

        public int GetHashSize
        {
            get { return m_HashSize; }
        }

        public int GetSlotTableSize
        {
            get { return slotTable.Length; }
        }

        public CTriHash()
        {
            IgnoreCase = false;
            FreeNdx = 0;
            hashTbl = new int[DEFAULT_HASHSIZE];
            slotTable = new SlotType[DEFAULT_LISTSIZE];
            // SetSize resizes and clears both arrays created above, so they only need to exist for
            // those calls.
            SetSize(DEFAULT_HASHSIZE, DEFAULT_LISTSIZE, DEFAULT_CHUNKSIZE);
        }

        public void SetSize(int HashSize, int ListSize, int ChunkSize)
        {

            // Non-positive list or chunk sizes keep the current values, while HashSize is taken as
            // given; every call empties the map.
            if (ListSize <= 0)
            {
                ListSize = m_ListSize;
            }
            if (ChunkSize <= 0)
            {
                ChunkSize = m_ChunkSize;
            }
            m_HashSize = HashSize;
            m_ListSize = ListSize;
            m_ChunkSize = ChunkSize;
            m_Count = 0;
            FreeNdx = 0;
            System.Array.Resize(ref hashTbl, HashSize);
            System.Array.Clear(hashTbl, 0, hashTbl.Length);
            System.Array.Resize(ref slotTable, 0);
            ExpandSlotTable(m_ListSize);
        }

        private void ExpandSlotTable(int numEls)
        {
            // Adds numEls - 1 slots and pushes them onto the free list. Example: length 2047 with
            // numEls 1024 gives j 2046 and Ndx 2047, and the new length is 3070; slots 2047 to
            // 3068 link forward, and 3069 links to the old FreeNdx.
            int j = slotTable.GetUpperBound(0);
            int Ndx = j + 1;
            System.Array.Resize(ref slotTable, j + numEls);
            j = slotTable.GetUpperBound(0);
            for (int i = Ndx; i < j; i++)
            {
                slotTable[i].nextItem = i + 1;
            }
            slotTable[j].nextItem = FreeNdx;
            FreeNdx = Ndx;
        }

        private int GetSlotIndex(string Key, bool Create, int HCode, int LastNdx)
        {
            return GetSlotIndex(Key, Create, ref HCode, ref LastNdx);
        }

        private int GetSlotIndex(string Key, bool Create, ref int HCode, ref int LastNdx)
        {
            if (Key.Length == 0)
            {
                return -1;
            }
            if (IgnoreCase)
            {
                Key = Key.ToUpper();
            }
            // Example: with m_HashSize 1024, a hash of 5000 lands in bucket 5000 % 1024 = 904.
            HCode = HashCode(Key) % m_HashSize;
            int Index = hashTbl[HCode];
            // LastNdx follows the walk. On a match it holds the predecessor, which Remove uses to
            // unlink. On a miss it holds the chain's tail, or 0 for an empty bucket, and the new
            // slot is appended there.
            while (Index > 0)
            {
                if (slotTable[Index].Key == Key)
                {
                    break;
                }
                LastNdx = Index;
                Index = slotTable[Index].nextItem;
            }
            // A miss returns 0 when Create is false, so -1 only ever means an empty key.
            if (Index == 0 && Create)
            {
                Index = GetFreeSlot();
                PrepareSlot(Index, Key, HCode, LastNdx);
            }
            return Index;
        }

        private int GetFreeSlot()
        {
            int i = 0;
            if (FreeNdx == 0)
            {
                ExpandSlotTable(m_ChunkSize);
            }
            i = FreeNdx;
            FreeNdx = slotTable[i].nextItem;
            // Clearing nextItem makes the new slot the tail of whichever chain PrepareSlot links
            // it into.
            slotTable[i].nextItem = 0;
            m_Count++;
            return i;
        }

        private void PrepareSlot(int Index, string Key, int HCode, int LastNdx)
        {
            if (IgnoreCase)
            {
                Key = Key.ToUpper();
            }
            slotTable[Index].Key = Key;
            if (LastNdx > 0)
            {
                slotTable[LastNdx].nextItem = Index;
            }
            else
            {
                hashTbl[HCode] = Index;
            }
        }

        private int HashCode(string Key)
        {
            // Callers take this modulo m_HashSize, so Math.Abs keeps the bucket number from going
            // negative.
            return System.Math.Abs((int)CHashFunction.hash(Key, Key.Length, 23u));
        }

        public void RemoveAll()
        {
            SetSize(m_HashSize, m_ListSize, m_ChunkSize);
        }

        public bool Exists(string Key)
        {
            // Both -1 (empty key) and 0 (missing key) count as absent.
            return GetSlotIndex(Key, false, 0, 0) > 0;
        }

        public void Add(string Key, int Value)
        {
            int Ndx = GetSlotIndex(Key, true, 0, 0);
            if (Ndx < 0)
            {
                return;
            }
            // Values are appended, so a key keeps every value added under it, duplicates included.
            IntArray temp = slotTable[Ndx].Value;
            if (temp == null)
            {
                temp = new IntArray(1);
                temp.Add(Value);
                slotTable[Ndx].Value = temp;
            }
            else
            {
                slotTable[Ndx].Value.Add(Value);
            }
        }

        public IntArray GetItem(string Key)
        {
            int Ndx = GetSlotIndex(Key, false, 0, 0);
            IntArray ret = null;
            if (Ndx > 0)
            {
                ret = slotTable[Ndx].Value;
            }
            return ret;
        }

        public IntArray GetItemByIndex(int ndx)
        {
            // ndx is a bucket number. This returns only the list of the first key chained in that
            // bucket, and an empty bucket reads slot 0, which no key occupies.
            return slotTable[hashTbl[ndx]].Value;
        }

        public void SetItem(string Key, IntArray Value)
        {
            int Ndx = GetSlotIndex(Key, true, 0, 0);
            // As in Add, an empty key gets no slot, and a new slot gets its list here.
            if (Ndx < 0)
            {
                return;
            }
            if (slotTable[Ndx].Value == null)
            {
                slotTable[Ndx].Value = new IntArray(Value.Count);
            }
            // Value's elements are appended to any list already stored rather than replacing it.
            slotTable[Ndx].Value.AddRange(Value.GetRange(0, Value.Count));
        }

        public void Remove(string Key)
        {
            int HCode = 0;
            int LastNdx = 0;
            int Ndx = GetSlotIndex(Key, false, ref HCode, ref LastNdx);
            if (Ndx <= 0)
            {
                return;
            }
            // Unlinks the slot either through its predecessor or by making its successor (0 if
            // none) the bucket head.
            if (LastNdx > 0)
            {
                slotTable[LastNdx].nextItem = slotTable[Ndx].nextItem;
            }
            else if (slotTable[Ndx].nextItem != 0)
            {
                hashTbl[HCode] = slotTable[Ndx].nextItem;
            }
            else
            {
                hashTbl[HCode] = 0;
            }
            // The key string stays in the slot, but the slot is off every chain, so it cannot
            // match again until PrepareSlot reuses it.
            slotTable[Ndx].Value = null;
            slotTable[Ndx].nextItem = FreeNdx;
            FreeNdx = Ndx;
            m_Count--;
        }
    }
}
