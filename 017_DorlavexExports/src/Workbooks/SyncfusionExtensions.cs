/*
 * Extension methods that read a Syncfusion XlsIO range's starting column and row index from its
 * first column and first row.
 */
using System.Linq;
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks
{
    internal static class SyncfusionExtensions
    {
        public static int FirstColumn(this IRange cellRange)
        {
            return cellRange.Columns.First().LastColumn;
        }

        public static int FirstRow(this IRange cellRange)
        {
            return cellRange.Rows.First().LastRow;
        }
    }
}
