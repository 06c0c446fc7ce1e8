namespace VALSANO.FuzzyDupesNet
{
    /// <summary>
    /// Ascending has value zero, so it is the default when unset.
    /// </summary>
    public enum SortOrders
    {
        Ascending,
        Descending
    } //end SortOrders
} //end namespace
