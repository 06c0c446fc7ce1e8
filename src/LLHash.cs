/*
 * Maps each string key to an IntArray of integer IDs, so several IDs can be collected under one
 * key. Add appends to the key's existing IntArray or creates a new one sized by pListSize. GetItem
 * returns null for an absent key, where the indexer would throw KeyNotFoundException.
 */
using System.Collections.Generic;

namespace VALSANO.FuzzyDupesNet
{
    /// <summary>
    /// Provides an implementation for a hash-like structure, containing
    /// a list of string as the index and a list of integer as the
    /// appended objects
    /// <para>
    /// All objects are <see cref="IntArray"/> objects
    /// </para>
    /// <para>
    /// Note that the list itself also uses <see cref="IntArray"/> as the
    /// underlying object
    /// </para>
    /// </summary>
    internal class LLHash : Dictionary<string, IntArray>
    {
        /// <summary>
        /// Passed to every IntArray that Add creates; it is set only by the two-argument
        /// constructor and is otherwise 10.
        /// </summary>
        private int pListSize = 10;

        /// <summary>
        /// Creates a new instance of <see cref="LLHash"/>
        /// </summary>
        public LLHash()
        {

        }

        /// <summary>
        /// Creates a new instance of <see cref="LLHash"/> with the
        /// given initial capacity
        /// </summary>
        /// <param name="capacity">Initial capacity</param>
        public LLHash(int capacity)
            : base(capacity)
        {

        }

        /// <summary>
        /// Creates a new instance of <see cref="LLHash"/> with the
        /// given initial capacity and the list size of each IntArray
        /// </summary>
        /// <param name="capacity">Initial capacity</param>
        /// <param name="listsize">Size of each List in the array</param>
        public LLHash(int capacity, int listsize)
            : base(capacity)
        {

            pListSize = listsize;
        }

        /// <summary>
        /// Adds an ID to the given key
        /// </summary>
        /// <param name="tri">Key</param>
        /// <param name="id">ID to be added</param>
        public void Add(string tri, int id)
        {
            // The first ID for a key creates its IntArray, and later IDs for the same key go into
            // that array, so adding key "ab" with 1 and then 7 leaves one entry holding both.
            if (this.ContainsKey(tri))
            {
                base[tri].Add(id);
            }
            else
            {
                IntArray arrItem = new IntArray(pListSize);
                arrItem.Add(id);
                base.Add(tri, arrItem);
            }
        }

        /// <summary>
        /// Returns the <see cref="IntArray"/> associated with the given key
        /// </summary>
        /// <param name="tri">Item to retrieve</param>
        /// <returns></returns>
        public IntArray GetItem(string tri)
        {
            // Callers must test the result for null before using it.
            if (this.ContainsKey(tri))
                return (base[tri]);
            else
                return (null);
        }
    }
}
