namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    /// <summary>
    /// Which end of a period a boundary is.
    /// </summary>
    internal enum BoundaryPoint
    {
        Start,
        End
    }
}
