namespace VALSANO.FuzzyDupesNet
{
    /// <summary>
    /// DER_CLEAN has value zero; reordering members changes stored numeric values.
    /// </summary>
    public enum DeleteReturnResults
    {
        DER_CLEAN,
        DER_DELETED
    } //end enum
} //end namespace
