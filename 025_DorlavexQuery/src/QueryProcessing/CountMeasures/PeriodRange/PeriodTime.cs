namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    /// <summary>
    /// Whether a boundary belongs to the current or the previous period of a defined period.
    /// </summary>
    internal enum PeriodTime
    {
        Current,
        Previous
    }
}
