using System.Collections.Generic;

namespace VALSANO.FuzzyDupesNet
{
    /// <summary>
    /// Provides a specialized List-like data structure used to store
    /// collections of integers.
    /// </summary>
    public class IntArray : List<int>
    {
        public IntArray(int capacity)
            : base(capacity)
        {
        }
    }
}
