namespace Dorlavex.QueryModels.Sorting.ColumnDescriptions
{
    /// <summary>
    /// Where a described measure comes from.
    /// </summary>
    public enum DescriptionMeasureType
    {
        Normal,
        Calculated,
        CountMeasure,
        Metadata
    }
}
