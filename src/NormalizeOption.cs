namespace VALSANO.FuzzyDupesNet
{
    /// <summary>
    /// Value type; a default NormalizeOption has bStandard false.
    /// </summary>
    internal struct NormalizeOption
    {
        public bool bStandard;
        public NormalizeList Rules;
    } //end NormalizeOption
} //end namespace
