/*
 * Turns a single-measure result into a one-row chart summary. The summary holds the total,
 * average, minimum, maximum and count of the first measure. Values come from the last column of
 * Main and the last cell of the first Total and Average rows. The returned SummarisationResult
 * pairs this table with one format string per column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.Summary
{
    /// <summary>
    ///     Chart Summariser for Single Column, Custom Mode, with measures > 0.
    /// </summary>
    internal class SingleColumnCustomModeResultChartSummariser
    {
        public SingleColumnCustomModeResultChartSummariser(List<string> formatting, int rowCount, DataTable main,
            DataTable total, DataTable average, QueryXml query)
        {
            RowCount = rowCount;
            Formatting = formatting;
            Main = main;
            Total = total;
            Average = average;
            Query = query;
        }

        private DataTable Average { get; }

        private List<string> Formatting { get; }

        private DataTable Main { get; }

        private QueryXml Query { get; }

        private int RowCount { get; }

        private DataTable Total { get; }

        public SummarisationResult Summarise()
        {
            // Needs at least one measure; an empty Measures list throws here.
            var measureName = Query.View.Measures[0].Name;

            // The last column of Main is taken as the measure's values.
            var lastColumn = Main.Columns[Main.Columns.Count - 1].ColumnName;

            var doubleType = Type.GetType("System.Double");

            // DataTable.Select matches rows whose last column equals the column aggregate.
            // FirstOrDefault picks the first tie, so values 5, 9, 9 give the first 9 row. An empty
            // table gives null.
            var maxRow = Main.Select($"[{lastColumn}] = MAX([{lastColumn}])").FirstOrDefault();
            var minRow = Main.Select($"[{lastColumn}] = MIN([{lastColumn}])").FirstOrDefault();

            // Count starts at RowCount and the figures at 0. With RowCount 0 the summary is all
            // zeros and the possibly null maxRow and minRow are never read.
            var count = RowCount;
            var total = 0d;
            var average = 0d;
            var max = 0d;
            var min = 0d;

            if (RowCount > 0)
            {
                count = RowCount;
                // Each cell is read as text and parsed with double.Parse under the current
                // culture.
                total = double.Parse(Total.Rows[0][Total.Rows[0].ItemArray.Length - 1].ToString());
                average = double.Parse(Average.Rows[0][Average.Rows[0].ItemArray.Length - 1].ToString());
                max = double.Parse(maxRow[maxRow.ItemArray.Length - 1].ToString());
                min = double.Parse(minRow[minRow.ItemArray.Length - 1].ToString());
            }

            // Five double columns prefixed with the measure name, so a measure "Sales" gives
            // "Total Sales", "Average Sales", and so on.
            var result = new DataTable
            {
                Columns =
                {
                    new DataColumn("Total " + measureName, doubleType),
                    new DataColumn("Average " + measureName, doubleType),
                    new DataColumn("Minimum " + measureName, doubleType),
                    new DataColumn("Maximum " + measureName, doubleType),
                    new DataColumn("Count " + measureName, doubleType)
                }
            };

            var row = result.NewRow();
            // The values follow the column order, where minimum comes before maximum.
            row[0] = total;
            row[1] = average;
            row[2] = min;
            row[3] = max;
            row[4] = count;

            result.Rows.Add(row);

            // The main result's last format string applies to the four measure values. The count
            // uses "0", so it shows as a whole number.
            var measureFormat = Formatting[Formatting.Count - 1];
            return new SummarisationResult(result,
                new List<string>(new[] {measureFormat, measureFormat, measureFormat, measureFormat, "0"}));
        }

        /// <summary>
        /// The result table together with its format list, in the same column order.
        /// </summary>
        public class SummarisationResult
        {
            public SummarisationResult(DataTable result, List<string> formatting)
            {
                Result = result;
                Formatting = formatting;
            }

            public List<string> Formatting { get; }

            public DataTable Result { get; }
        }
    }
}
