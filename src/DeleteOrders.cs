namespace VALSANO.FuzzyDupesNet
{
    /// <summary>
    /// DO_KEEP_FIRST has value zero, so it is the default when unset.
    /// </summary>
    public enum DeleteOrders
    {
        DO_KEEP_FIRST,
        DO_KEEP_LAST
    } //end enum
} //end namespace
