/*
 * Builds and queries a trigram index over column values so that rows sharing many three-character
 * pieces can be found. String2TriHash pads a value, cuts it into at most 255 overlapping trigrams,
 * tags each with the column index and stores it in trihash under the row id. String2IDList cuts
 * another value the same way and, for each other row listed under the same tagged trigram, adds
 * one to that row's byte counter in tribuf. Rows must be indexed before they are queried, and
 * tribuf keeps its counts until ClearTribuf zeroes them.
 */
namespace VALSANO.FuzzyDupesNet
{
    class ClusterEngine
    {
        private LLHash trihash;
        public byte[] tribuf;
        public long TrigramCount;
        public long TrigramChecked;

        public ClusterEngine(int maxval)
        {
            trihash = new LLHash(maxval, 1); 
            // One counter per row id, so every id passed in must lie between 0 and maxval.
            tribuf = new byte[maxval + 1];
        }

        //Create trigram hashes - append a character onto the beginning to separate values for each indexed column
        public void String2TriHash(string S, int id, byte ColumnIndex)
        {
            // The underscores give the first and last characters trigrams of their own: "ab"
            // becomes "_ab_", so L is 2 and the trigrams are "_ab" and "ab_"; an empty string
            // gives "__", so L is 0 and nothing is added.
            S = "_" + S + "_";
            int L = S.Length - 2;
            // Caps a value at 255 trigrams.
            if (L > 255)
                L = 255;

            string tri;
            char c = (char) ColumnIndex;

            for (int i = 0; i < L; i++)
            {
                tri = S.Substring(i, 3);
                trihash.Add(c + tri, id);
                TrigramCount++;
            }
        }

        public unsafe void String2IDList (string S, int id, byte ColumnIndex)
        {
            S = "_" + S + "_";

            int L = S.Length - 2;
            if (L > 255)
                L = 255;

            string tri;
            IntArray currList = null;
            char c = (char)ColumnIndex;

            fixed (byte* ptribuf = tribuf)
            {

                for (int i = 0; i < L; i++)
                {
                    tri = S.Substring(i, 3);
                    currList = trihash.GetItem(c + tri);
                    if (currList != null)
                    {
                        // Counts every id listed for the trigram, including the row's own id,
                        // which the loop then skips.
                        TrigramChecked += currList.Count;
                        foreach (int rid in currList)
                        {
                            // The pointer write is not bounds-checked, so rid must not exceed
                            // maxval, and the counter stops at 255 so a byte does not wrap back to
                            // 0.
                            if (rid != id)
                                if (ptribuf[rid] < 255)
                                    ptribuf[rid]++;
                        }
                    }
                }

            }
        }

        //Clear bufer used by the trigram list
        public unsafe void ClearTribuf()
        {
            int tribuflen = tribuf.Length;
            fixed (byte* ptribuf = tribuf)
            {
                byte* p = ptribuf;
                for (int i = 0; i < tribuflen; i++)
                {
                    *(p++) = 0;
                }
            }
        }
    }
}
