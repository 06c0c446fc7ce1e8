/*
 * Computes a 32-bit hash of a string's first length characters, seeded by initval, plus helpers
 * for power-of-two table sizes and masks. hash adds 12 characters at a time into three
 * accumulators a, b and c, stirring them with mix after each block. It then adds the up to 11
 * remaining characters and the total length, runs a final mix, and returns c. hashmask(n) is
 * hashsize(n) minus one, the all-ones mask for a table of that many slots.
 */
namespace VALSANO.FuzzyDupesNet
{
    public sealed class CHashFunction
    {

        public static uint hashsize(uint n)
        {
            // Shifting 1 left by n gives 2^n, e.g. n = 10 gives 1024; C# masks a shift count to
            // its low five bits, so n = 32 yields 1.
            return ((uint)1) << (int)n;
        }

        public static uint hashmask(uint n)
        {
            // For n = 10 this is 1023, whose low ten bits are all set, so ANDing a hash with it
            // gives 0..1023.
            return hashsize(n) - 1;
        }


        /// <summary>
        /// Scrambles the three accumulators in place with subtract, xor and shift steps that rely
        /// on unsigned wraparound; the by-reference arguments carry the results back into hash.
        /// </summary>
        private static void mix(ref uint a, ref uint b, ref uint c)
        {
            a = (a - b); a = (a - c); a = (a ^ (c >> 13));
            b = (b - c); b = (b - a); b = (b ^ (a << 8));
            c = (c - a); c = (c - b); c = (c ^ (b >> 13));
            a = (a - b); a = (a - c); a = (a ^ (c >> 12));
            b = (b - c); b = (b - a); b = (b ^ (a << 16));
            c = (c - a); c = (c - b); c = (c ^ (b >> 5));
            a = (a - b); a = (a - c); a = (a ^ (c >> 3));
            b = (b - c); b = (b - a); b = (b ^ (a << 10));
            c = (c - a); c = (c - b); c = (c ^ (b >> 15));
        }


        /// <summary>
        /// Precondition: length must not exceed S.Length, because the reads index SS directly and
        /// would throw.
        /// </summary>
        public static uint hash(string S, int length, uint initval)
        {
            uint a, b, c, len;
            int position = 0;
            string SS = S.Substring(position);

            len = (uint)length;


            //* Set up the internal state */
            a = b = 0x9e3779b9;			 /*the golden ratio; an arbitrary value */
            c = initval;			 /* the previous hash value */

             /*---------------------------------------- handle most of the key */
    while (len >= 12)
    {
      a += (SS[0] + ((uint)SS[1] << 8) + ((uint)SS[2] << 16) + ((uint)SS[3] << 24));
      b += (SS[4] + ((uint)SS[5] << 8) + ((uint)SS[6] << 16) + ((uint)SS[7] << 24));
      c += (SS[8] + ((uint)SS[9] << 8) + ((uint)SS[10] << 16) + ((uint)SS[11] << 24));
      mix(ref a, ref b, ref c);
      // SS is re-cut after each block so that indexes 0..11 always address the next unread
      // characters.
      position += 12;
      SS = S.Substring(position);
      len -= 12;
    	}


          /*-------------------------------------- handle the last 11 bytes */
            c += (uint)length;
            // The tests cascade by remaining length: with 5 left, b gets SS[4] and a gets
            // SS[0..3]. The low byte of c is left for the length added just above.
            if (len == 11) c += (uint)SS[10] << 24;
            if (len >= 10) c += (uint)SS[9] << 16;
            if (len >= 9)  c += (uint)SS[8] << 8;
            if (len >= 8)  b += (uint)SS[7] << 24;
            if (len >= 7)  b += (uint)SS[6] << 16;
            if (len >= 6)  b += (uint)SS[5] << 8;
            if (len >= 5)  b += SS[4];
            if (len >= 4)  a += (uint)SS[3] << 24;
            if (len >= 3)  a += (uint)SS[2] << 16;
            if (len >= 2)  a += (uint)SS[1] << 8;
            if (len >= 1)  a += SS[0];

            mix(ref a, ref b, ref c);


            return c;
        }

    }
}
