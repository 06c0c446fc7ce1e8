namespace VALSANO.FuzzyDupesNet
{
    /// <summary>
    /// MAR_POSITIVE is zero here, unlike in MatchReturnResults; do not cast between them.
    /// </summary>
    public enum ExactMatchReturnResults
    {
        MAR_POSITIVE,
        MAR_NEGATIVE
    } //end enum
} //end namespace
