/*
 * Creates the five numeric summary columns (count, total, minimum, maximum and average) that
 * describe one measure column in a query's summary results. The factory chooses a name prefix from
 * the view mode, then builds each column as a double-typed DataColumn named from that prefix and
 * the measure title.
 */
using System.Data;
using Dorlavex.Query.Extensions;
using Shared.CQS;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SummaryResults
{
    /// <summary>
    /// Holds the five summary DataColumns for one measure; the factory below sets every property.
    /// </summary>
    internal class SummaryColumns
    {
        internal DataColumn Count { get; set; }
        internal DataColumn Total { get; set; }
        internal DataColumn Min { get; set; }
        internal DataColumn Max { get; set; }
        internal DataColumn Average { get; set; }
    }

    internal class SummaryColumnsForQueryFactory : IQueryHandler<SummaryColumnsForQueryFactoryQuery, SummaryColumns>
    {
        private const string TotalPlaceholder = "~~Total~~";

        public SummaryColumns Handle(SummaryColumnsForQueryFactoryQuery query)
        {
            var mode = query.Query.View.Mode;
            // Mode is compared case-sensitively. Period, Variance and Stream share unprefixed
            // names, Total adds the placeholder prefix, and any other value, including null,
            // reaches the exception.
            if (mode == "Period" || mode == "Variance" || mode == "Stream")
            {
                return BuildSummaryColumns(query, "");
            }
            else if (mode == "Total")
            {
                return BuildSummaryColumns(query, TotalPlaceholder + " ");
            }

            throw new System.Exception("Unsupported mode for summary results");
        }

        private static DataColumn CreateNumericColumn(string columnName)
        {
            return new DataColumn
            {
                ColumnName = columnName,
                DataType = typeof(double)
            };
        }

        /// <summary>
        /// With title Sales and no prefix, the names are Sales, Average Sales, Minimum Sales,
        /// Maximum Sales and Count Sales. In Total mode they become ~~Total~~ Sales, Average
        /// ~~Total~~ Sales, and so on, with the total column having no word before the prefix.
        /// </summary>
        private static SummaryColumns BuildSummaryColumns(SummaryColumnsForQueryFactoryQuery query, string prefix = "")
        {
            var measureTitle = query.MeasureColumn.Title;

            var totalColumn = CreateNumericColumn(prefix + measureTitle);
            var averageColumn = CreateNumericColumn($"Average {prefix}{measureTitle}");
            var minimumColumn = CreateNumericColumn($"Minimum {prefix}{measureTitle}");
            var maximumColumn = CreateNumericColumn($"Maximum {prefix}{measureTitle}");
            var countColumn = CreateNumericColumn($"Count {prefix}{measureTitle}");

            return new SummaryColumns
            {
                Average = averageColumn,
                Count = countColumn,
                Total = totalColumn,
                Max = maximumColumn,
                Min = minimumColumn
            };
        }
    }

    internal class SummaryColumnsForQueryFactoryQuery : IQuery<SummaryColumns>
    {
        internal QueryXml Query { get; set; }
        internal MeasureColumn MeasureColumn { get; set; }
    }
}
