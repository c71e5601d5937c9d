namespace Dorlavex.QueryModels.Sorting.ColumnDescriptions
{
    /// <summary>
    /// The kind of a described column.
    /// </summary>
    public enum DescriptionColumnType
    {
        Property,
        Measure
    }
}
