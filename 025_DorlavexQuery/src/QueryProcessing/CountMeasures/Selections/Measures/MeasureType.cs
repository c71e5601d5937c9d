namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures
{
    /// <summary>
    /// Whether a measure selection is on a standard measure or on a count measure.
    /// </summary>
    internal enum MeasureType
    {
        Standard,
        CountMeasure
    }
}
