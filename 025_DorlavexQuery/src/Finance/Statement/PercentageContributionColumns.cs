/*
 * Adds a "% Cont." column beside each base measure column in every per-level result table, then
 * fills it with each row's share of its parent summary row. ApplyInPlace first creates the column
 * in all tables. It then walks upward from maxLevel, treating level i+1 as the detail table and
 * level i as its summary. Summary rows are first defaulted to 100, or to 0 for codes in the
 * summary-row set. When that table becomes the detail side in the next pass, matched rows are
 * overwritten with their share. Only the maxLevel table's column gets a format entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.Query.Finance.CustomColumns;

namespace Dorlavex.Query.Finance.Statement
{
    internal class PercentageContributionColumns
    {
        private readonly IDictionary<int, DataTable> _allResultDataTableToLevelMap;
        private readonly IEnumerable<Column> _baseMeasureColumns;
        private readonly int _maxLevel;
        /// <summary>
        /// Entries are positional, one per column ordinal, so inserting at the new column's ordinal
        /// keeps later formats aligned.
        /// </summary>
        private readonly List<string> _formatList;

        internal PercentageContributionColumns(
            IDictionary<int, DataTable> allResultDataTableToLevelMap,
            IEnumerable<Column> baseMeasureColumns,
            List<string> formatList,
            int maxLevel)
        {
            _allResultDataTableToLevelMap = allResultDataTableToLevelMap ?? throw new System.ArgumentNullException(nameof(allResultDataTableToLevelMap));
            _baseMeasureColumns = baseMeasureColumns ?? throw new System.ArgumentNullException(nameof(baseMeasureColumns));
            _formatList = formatList ?? throw new ArgumentNullException(nameof(formatList));

            // A maxLevel of 1 is accepted; ApplyInPlace then adds the columns but the level loop
            // runs no passes.
            if (maxLevel < 1)
            {
                throw new ArgumentException("maxLevel should be greater than 1");
            }

            _maxLevel = maxLevel;
        }

        internal void ApplyInPlace()
        {
            foreach (var column in _baseMeasureColumns)
            {
                var customColumnHeader = new GetDerivedFsColumnsHeader().Handle(new GetDerivedFsColumnsHeaderQuery
                {
                    BaseHeader = column.ColumnName,
                    TitleOrSymbol = "% Cont."
                });

                // Every table in the map gets the column, including any keyed outside 1..maxLevel.
                _allResultDataTableToLevelMap.ToList()
                    .ForEach(kvp => SetupContributionColumn(kvp.Value, column.ColumnName, customColumnHeader, kvp.Key == _maxLevel));

                // Each key from 1 to maxLevel must exist, or the indexer throws
                // KeyNotFoundException.
                var t1 = _allResultDataTableToLevelMap[_maxLevel];

                // With maxLevel 3, the first pass pairs table 3 with summary table 2 and
                // levelCount 2, and the second pairs table 2 with table 1 and levelCount 1.
                for (var i = _maxLevel - 1; i > 0; i--)
                {
                    var t2 = _allResultDataTableToLevelMap[i];

                    AddPercentageContribution(t1, t2, column.ColumnName, customColumnHeader.ColumnName, i);

                    // The summary table becomes the detail side for the next pass, so its defaults
                    // must be written before they are overwritten.
                    t1 = t2;
                }
            }
        }

        private void SetupContributionColumn(DataTable dataTable, string baseColumnName, CustomColumnHeader customColumnHeader, bool addFormatting = false)
        {
            var col = new DataColumn { ColumnName = customColumnHeader.ColumnName, DataType = typeof(double), Caption = "% Cont." };
            dataTable.Columns.Add(col);
            // IndexOf returns -1 for a missing base column, which would place the new column at
            // ordinal 0.
            col.SetOrdinal(dataTable.Columns.IndexOf(baseColumnName) + 1);

            if (addFormatting)
            {
                _formatList.Insert(col.Ordinal, "#,##0.00%");
            }

            if (!string.IsNullOrEmpty(customColumnHeader.Period))
            {
                col.ExtendedProperties.Add("Group", customColumnHeader.Period);
            }
        }

        private void AddPercentageContribution(DataTable main, DataTable summary, string baseColumn, string contributionColumn, int levelCount = 1)
        {
            foreach (DataRow summaryRow in summary.Rows)
            {
                // This default stands for rows that never match a parent, such as every row at
                // level 1.
                summaryRow[contributionColumn] = Dorlavex.Constants.FinancialStatements.PAndLConstants.SummaryRows.Contains(summaryRow[
                    "Code"])
                    ? 0
                    : 100;

                // The unboxing cast requires a double and throws InvalidCastException on DBNull or
                // any other type.
                double total = (double)summaryRow[baseColumn];

                foreach (DataRow mainRow in main.Rows)
                {
                    if (!MainRowIsPartOfSummaryRowGroup(mainRow, summaryRow, levelCount))
                    {
                        continue;
                    }

                    // A zero base value stores 0 without dividing; otherwise, for example, 250
                    // against a total of 1000 stores 25.
                    mainRow[contributionColumn] = (double)mainRow[baseColumn] == 0 ? 0 : (double)mainRow[baseColumn] / total * 100;
                }
            }
        }

        private bool MainRowIsPartOfSummaryRowGroup(DataRow mainRow, DataRow summaryRow, int levelCount)
        {
            // Compare the values of each level of both the main and summary rows
            // Doing so will check if both rows belong to the same exact group
            // (A group of a summary row and the main rows under it would be the same level up until the level of the summary row itself
            for (var i = 1; i < levelCount; i++)
            {
                var iAsString = i.ToString();

                if (mainRow[iAsString].ToString() != summaryRow[iAsString].ToString())
                {
                    return false;
                }
            }

            // For levelCount 2, column "1" must match in both rows, and the detail row's column
            // "2" must equal the summary row's Code.
            if (mainRow[levelCount.ToString()].ToString() != summaryRow["Code"].ToString())
            {
                return false;
            }

            return true;
        }
    }
}
