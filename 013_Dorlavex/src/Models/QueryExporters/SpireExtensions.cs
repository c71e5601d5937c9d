/*
 * Spire.Xls helpers: the first column and row of a range, read from LastColumn and LastRow of the
 * range's first column and row, plus size limits.
 */
using Spire.Xls;
using System.Linq;

namespace Dorlavex.Models.QueryExporters
{
    public static class SpireExtensions
    {
        public static int FirstColumn(this CellRange cellRange)
        {
            return cellRange.Columns.First().LastColumn;
        }

        public static int FirstRow(this CellRange cellRange)
        {
            return cellRange.Rows.First().LastRow;
        }

        /// <summary>
        /// Upper limits for column width and row height.
        /// </summary>
        public static class Constants
        {
            public const int MAX_COLUMN_WIDTH = 255;
            public const int MAX_ROW_HEIGHT = 409;
        }
    }
}
