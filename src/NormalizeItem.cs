namespace VALSANO.FuzzyDupesNet
{
    /// <summary>
    /// Value type; a default NormalizeItem has both Find and Replace null.
    /// </summary>
    public struct NormalizeItem
    {
        public string Find;
        public string Replace;

    } //end NormalizeItem
} //end namespace
