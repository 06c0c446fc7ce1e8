namespace VALSANO.FuzzyDupesNet
{
    /// <summary>
    /// MAR_ALL is zero; same member names as ExactMatchReturnResults, but different values.
    /// </summary>
    public enum MatchReturnResults
    {
        MAR_ALL,
        MAR_POSITIVE,
        MAR_NEGATIVE
    } //end enum
} //end namespace
