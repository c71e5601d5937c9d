/*
 * Holds a measure name and its measure type as plain settable properties, with no checks.
 */
namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions
{
    using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

    public class MeasureToDescribe
    {
        public string Name { get; set; }

        public DescriptionMeasureType MeasureType { get; set; }
    }
}
