/*
 * Reads a profit-and-loss query's visible columns and picks out those whose name, after any "|"
 * group prefix, starts with "% Cont." or "% Rev.", recording for each the position of the
 * same-group column named in its brackets. The constructor builds both lists once, then keeps as
 * standard every position not claimed by the base class's delta and delta-variance columns or by
 * these two lists. All positions are 1-based in the unsorted visible order. GetContributionColumn
 * and GetRevenueColumn throw unless exactly one column has the index, so IsContributionColumn and
 * IsRevenueColumn can test first.
 */
namespace Dorlavex.Exports.Workbooks.FinancialStatements
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    using Dorlavex.Models.ProcessedQueryResult;
    using Dorlavex.QueryModels;

    internal class PAndLMetadata : FinanceMetadata
    {
        /// <summary>
        /// Captures the text between the first "(" and the next ")"; for "% Cont. (Actual)" group 1
        /// is "Actual".
        /// </summary>
        private const string MATCH_BRACKETS = @"\(([^)]*)\)";

        public PAndLMetadata(IList<IColumn> visibleColumns, QueryXml queryXml)
            : base(visibleColumns, queryXml)
        {
            (this.ContributionColumns, this.RevenueColumns) = GetRevenueContributionColumns(visibleColumns);

            // Delta and delta-variance columns come from the base class and are excluded from the
            // standard set alongside the percentage columns.
            var deltaColumnIndexes = this.DeltaColumns.Concat(this.DeltaVarianceColumns).Select(c => c.ColumnIndex);
            var contributionColumnIndexes = this.ContributionColumns.Select(c => c.ColumnIndex);
            var revenueColumnIndexes = this.RevenueColumns.Select(c => c.ColumnIndex);
            var specialColumnIndexes = deltaColumnIndexes.Concat(contributionColumnIndexes).Concat(revenueColumnIndexes);
            // Numbers each visible column from 1 to match ColumnIndex; with four visible columns
            // and special indexes 2 and 4, the standard indexes are [1, 3].
            this.StandardColumnIndexes = visibleColumns.Select((_, index) => index + 1).Where(i => !specialColumnIndexes.Contains(i)).ToList();
        }

        private List<ContributionColumn> ContributionColumns { get; }

        private List<RevenueColumn> RevenueColumns { get; }

        /// <summary>
        /// Gets a contribution column.
        /// </summary>
        /// <param name="columnIndex">The unsorted index.</param>
        /// <returns>Returns the contribution column.</returns>
        public ContributionColumn GetContributionColumn(int columnIndex)
        {
            // Single throws if the index is not a contribution column.
            return this.ContributionColumns.Single(c => c.ColumnIndex == columnIndex);
        }

        /// <summary>
        /// Gets a revenue column.
        /// </summary>
        /// <param name="columnIndex">The unsorted index.</param>
        /// <returns>Returns the revenue column.</returns>
        public RevenueColumn GetRevenueColumn(int columnIndex)
        {
            return this.RevenueColumns.Single(c => c.ColumnIndex == columnIndex);
        }

        /// <summary>
        /// Checks if a column is a contribution column.
        /// </summary>
        /// <param name="columnIndex">The unsorted index.</param>
        /// <returns>Returns true if the column is a contribution column.</returns>
        public bool IsContributionColumn(int columnIndex)
        {
            return this.ContributionColumns.Any(c => c.ColumnIndex == columnIndex);
        }

        /// <summary>
        /// Checks if a column is a revenue column.
        /// </summary>
        /// <param name="columnIndex">The unsorted index.</param>
        /// <returns>Returns true if the column is a revenue column.</returns>
        public bool IsRevenueColumn(int columnIndex)
        {
            return this.RevenueColumns.Any(c => c.ColumnIndex == columnIndex);
        }

        /// <summary>
        /// Builds both lists in one pass over the visible columns, keeping their visible order.
        /// </summary>
        private static (List<ContributionColumn> contributionColumns, List<RevenueColumn> revenueColumns) GetRevenueContributionColumns(IList<IColumn> visibleColumns)
        {
            var contributionColumns = new List<ContributionColumn>();
            var revenueColumns = new List<RevenueColumn>();

            foreach (var column in visibleColumns)
            {
                // The column index, based on the unsorted column order
                var unsortedIndex = visibleColumns.IndexOf(column) + 1;
                // Keeps only the segment after the last "|", so "Budget|% Rev. (Sales)" becomes "%
                // Rev. (Sales)"; empty segments are dropped before taking the last.
                var columnNameWithoutGroup = column.Name.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries).Last();
                // Ordinal comparison makes the prefix test exact and case-sensitive.
                if (columnNameWithoutGroup.StartsWith("% Cont.", StringComparison.Ordinal))
                {
                    var contributionColumn = new ContributionColumn { ColumnIndex = unsortedIndex };
                    var basedOnColumnName = GetBracketedText(columnNameWithoutGroup);
                    // The base column must share the group and have a last segment equal to the
                    // bracketed text; Single throws if none or several match.
                    var basedOnColumn = visibleColumns.Single(
                        c => c.Group == column.Group &&
                        c.Name.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries).Last() == basedOnColumnName);
                    // Stores the base column's 1-based position, the same numbering used for
                    // ColumnIndex.
                    contributionColumn.BasedOnColumnIndex = visibleColumns.IndexOf(basedOnColumn) + 1;
                    contributionColumns.Add(contributionColumn);
                }

                // The two prefixes differ, so a column lands in at most one of the lists.
                if (columnNameWithoutGroup.StartsWith("% Rev.", StringComparison.Ordinal))
                {
                    var revenueColumn = new RevenueColumn { ColumnIndex = unsortedIndex };
                    var basedOnColumnName = GetBracketedText(columnNameWithoutGroup);
                    var basedOnColumn = visibleColumns.Single(
                        c => c.Group == column.Group &&
                        c.Name.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries).Last() == basedOnColumnName);
                    revenueColumn.BasedOnColumnIndex = visibleColumns.IndexOf(basedOnColumn) + 1;
                    revenueColumns.Add(revenueColumn);
                }
            }

            return (contributionColumns, revenueColumns);
        }

        /// <summary>
        /// Extracts bracketed text.
        /// </summary>
        /// <param name="columnNameWithoutGroup">The column name without its group.</param>
        /// <returns>Returns a string.</returns>
        private static string GetBracketedText(string columnNameWithoutGroup)
        {
            var match = Regex.Match(columnNameWithoutGroup, MATCH_BRACKETS);
            // Group 1 holds the bracket contents without the brackets; when nothing matches its
            // value is an empty string.
            return match.Groups[1].Value;
        }

        internal class ContributionColumn : Column
        {
            /// <summary>
            /// Position, 1-based in unsorted visible order, of the column this contribution
            /// percentage is taken from.
            /// </summary>
            public int BasedOnColumnIndex { get; set; }
        }

        internal class RevenueColumn : Column
        {
            /// <summary>
            /// Position, 1-based in unsorted visible order, of the column this revenue percentage
            /// is taken from.
            /// </summary>
            public int BasedOnColumnIndex { get; set; }
        }
    }
}
