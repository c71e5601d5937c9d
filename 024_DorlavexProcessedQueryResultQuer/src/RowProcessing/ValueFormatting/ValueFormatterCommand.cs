/*
 * Carries one cell to an IValueFormatter: the source DataRow, the cell value, its column, and the
 * Row whose FormattedValues and Values the formatter writes to.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting
{
    using System.Data;
    using Dorlavex.Models.ProcessedQueryResult;
    using static Dorlavex.Models.TableResult;

    public class ValueFormatterCommand
    {
        public DataRow DataRow { get; set; }

        public object CellValue { get; set; }

        public IColumn Column { get; set; }

        public Row Row { get; set; }
    }
}
