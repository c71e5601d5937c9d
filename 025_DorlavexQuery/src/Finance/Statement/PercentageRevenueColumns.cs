/*
 * Adds a "% Rev." column beside each given base measure column of one result table, and fills it
 * with each row's value as a percentage of the same column in a separate revenue row. The column
 * is created, optionally given a format entry, and tagged with its period before any rows are
 * filled. Each column is handled fully before the next one starts.
 */
using System.Collections.Generic;
using System.Data;
using Dorlavex.Query.Finance.CustomColumns;

namespace Dorlavex.Query.Finance.Statement
{
    internal class PercentageRevenueColumns
    {
        private readonly IEnumerable<Column> _baseMeasureColumns;
        private readonly DataTable _queryResultTable;
        private readonly DataRow _revenueDataRow;
        private readonly List<string> _formatList;
        /// <summary>
        /// When true, the "#,##0.00%" format is inserted into the positional format list for each
        /// new column.
        /// </summary>
        private readonly bool _addFormatting;

        public PercentageRevenueColumns(
            DataTable queryResultTable,
            IEnumerable<Column> baseMeasureNonVarianceOrPercentageVarianceColumns,
            DataRow revenueDataRow,
            List<string> formatList,
            bool addFormatting = false)
        {
            _queryResultTable = queryResultTable ?? throw new System.ArgumentNullException(nameof(queryResultTable));
            _baseMeasureColumns = baseMeasureNonVarianceOrPercentageVarianceColumns ?? throw new System.ArgumentNullException(nameof(baseMeasureNonVarianceOrPercentageVarianceColumns));
            _revenueDataRow = revenueDataRow ?? throw new System.ArgumentNullException(nameof(revenueDataRow));
            _formatList = formatList ?? throw new System.ArgumentNullException(nameof(formatList));
            _addFormatting = addFormatting;
        }

        public void ApplyInPlace()
        {
            foreach (var baseMeasureColumn in _baseMeasureColumns)
            {
                var customColumnHeader = new GetDerivedFsColumnsHeader().Handle(new GetDerivedFsColumnsHeaderQuery
                {
                    BaseHeader = baseMeasureColumn.ColumnName,
                    TitleOrSymbol = "% Rev."
                });

                SetupRevenuePercentageColumn(baseMeasureColumn.ColumnName, customColumnHeader);

                // The revenue value is read once per column before the row loop; if the revenue
                // row belongs to this table, its own percentage comes out as 100.
                double revenue = (double)_revenueDataRow[baseMeasureColumn.ColumnName];

                foreach (DataRow row in _queryResultTable.Rows)
                {
                    // Writing 0 first means every row has a value even when revenue is zero and
                    // the division is skipped.
                    row[customColumnHeader.ColumnName] = 0d;

                    if (revenue == 0d)
                    {
                        continue;
                    }

                    double total = (double)row[baseMeasureColumn.ColumnName];
                    // For example, a row total of 300 against revenue of 1200 stores 25.
                    row[customColumnHeader.ColumnName] = total / revenue * 100;
                }
            }
        }

        private void SetupRevenuePercentageColumn(string baseColumnName, CustomColumnHeader customColumnHeader)
        {
            var col = new DataColumn { ColumnName = customColumnHeader.ColumnName, DataType = typeof(double), Caption = "% Rev." };
            _queryResultTable.Columns.Add(col);
            // The new column is moved to directly after its base column, or to ordinal 0 if the
            // base name is not found.
            col.SetOrdinal(_queryResultTable.Columns.IndexOf(baseColumnName) + 1);

            if (_addFormatting)
            {
                _formatList.Insert(col.Ordinal, "#,##0.00%");
            }

            if (!string.IsNullOrEmpty(customColumnHeader.Period))
            {
                col.ExtendedProperties.Add("Group", customColumnHeader.Period);
            }
        }
    }
}
