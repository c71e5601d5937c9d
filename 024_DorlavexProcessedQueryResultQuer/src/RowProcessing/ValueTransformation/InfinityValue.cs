namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueTransformation
{
    /// <summary>
    /// Whether a percentage value is finite or stands for plus or minus infinity.
    /// </summary>
    internal enum InfinityValue
    {
        Finite,
        PositiveInfinity,
        NegativeInfinity
    }
}
