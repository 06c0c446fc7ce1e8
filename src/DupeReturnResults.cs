namespace VALSANO.FuzzyDupesNet
{
    /// <summary>
    /// DRR_DUPES has value zero; reordering members changes stored numeric values.
    /// </summary>
    public enum DupeReturnResults
    {
        DRR_DUPES,
        DRR_ALL
    } //end enum
} //end namespace
