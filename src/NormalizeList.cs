/*
 * Keeps find/replace pairs in the order they are added, which is the order NormalizationRules
 * produces them in.
 */
using System.Collections.Generic;

namespace VALSANO.FuzzyDupesNet
{
    /// <summary>
    /// Because this is a struct, the list hands out copies, so an entry is changed only by
    /// replacing the whole element.
    /// </summary>
    public struct NormalizeItem
    {        
        public string Find { get; set; }                
        public string Replace { get; set; }        
    }

    public class NormalizeList : List<NormalizeItem>
    {
        #region Methods

        public NormalizeList(int capacity)
            : base(capacity)
        {
        }

        public void Add(string Find, string Replace)
        {
            NormalizeItem recNormalizeItem = new NormalizeItem();
            recNormalizeItem.Find = Find;
            recNormalizeItem.Replace = Replace;
            base.Add(recNormalizeItem);
        }

        #endregion
    }
}
