namespace VALSANO.FuzzyDupesNet
{
    /// <summary>
    /// Value type; a default SlotType has nextItem zero and Key null.
    /// </summary>
    internal struct SlotType
    {
        public string Key;
        public IntArray Value;
        public int nextItem;

    } //end SlotType
} //end namespace
