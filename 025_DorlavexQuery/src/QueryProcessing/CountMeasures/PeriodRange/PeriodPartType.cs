namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    /// <summary>
    /// The unit an offset boundary counts in.
    /// </summary>
    internal enum PeriodPartType
    {
        Day,
        Month,
        Year
    }
}
