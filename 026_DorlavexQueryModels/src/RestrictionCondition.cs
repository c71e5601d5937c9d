namespace Dorlavex.QueryModels
{
    /// <summary>
    /// How the criteria of one dimension combine; NotSpecified is the zero value a failed parse
    /// gives.
    /// </summary>
    public enum RestrictionCondition
    {
        NotSpecified,
        And,
        Or
    }
}
