namespace Dorlavex.QueryModels.Sorting.ColumnDescriptions
{
    /// <summary>
    /// Which value of a measure a column shows.
    /// </summary>
    public enum DescriptionMeasureColumnType
    {
        Base,
        Variance,
        VariancePercentage,
        List,
        Value
    }
}
