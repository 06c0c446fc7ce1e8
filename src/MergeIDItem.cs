/*
 * Pairs a Guid identifier with an integer source id; the parameterless constructor sets them to
 * Guid.Empty and zero.
 */
using System;

namespace VALSANO.FuzzyDupesNet
{
    class MergeIDItem
    {
        /// <summary>
        /// aka unique identifier
        /// </summary>
        public Guid FuzzyDupesID;

        public int SourceID;

        public MergeIDItem()
        {
            FuzzyDupesID = Guid.Empty;
            SourceID = 0;
        }

        public MergeIDItem(Guid fuzzydupesid, int sourceid)
        {
            FuzzyDupesID = fuzzydupesid;
            SourceID = sourceid;
        }
    }
}
