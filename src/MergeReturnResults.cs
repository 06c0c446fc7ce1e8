namespace VALSANO.FuzzyDupesNet
{
    /// <summary>
    /// MRR_IMPORT has value zero; reordering members changes stored numeric values.
    /// </summary>
    public enum MergeReturnResults
    {
        MRR_IMPORT,
        MRR_ALL,
        MRR_DUPES,
        MRR_CLEANMERGED,
        MRR_SUMMARIZED
    } //end enum
} //end namespace
