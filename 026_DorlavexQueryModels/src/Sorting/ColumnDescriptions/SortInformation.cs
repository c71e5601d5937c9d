namespace Dorlavex.QueryModels.Sorting.ColumnDescriptions
{
    /// <summary>
    /// The column a query is sorted on, described so that it can be found again when the
    /// columns move.
    /// </summary>
    public class SortInformation
    {
        public ColumnDescription ColumnDescription { get; set; }
    }
}
