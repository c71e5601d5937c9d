namespace Dorlavex.ProcessedQueryResult.ResultModels.StandardResult
{
    /// <summary>
    /// What a header row of a result holds: nothing special, the others row, the total, the sum,
    /// a custom calculated total, or a total group heading.
    /// </summary>
    public enum HeaderRowType
    {
        NONE,
        OTHER,
        TOTAL,
        SUM,
        CUSTOM,
        TotalGroup
    }
}
