/*
 * Adds variance results to a query result table in place. For each variance-type column defined in
 * the query's financial statement, and for each column group found in the table, it works out
 * which base and comparison columns the variance expression names. It then finds the placeholder
 * DataColumns already in the table, renames and tags them, and fills every row with a variance or
 * variance percentage. Placeholders are located by their generated names and then renamed, so each
 * placeholder is claimed once. When formatting is on, the shared format list is also updated by
 * column ordinal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text.RegularExpressions;
using Dorlavex.Query.Finance.Statement;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.FinancialStatement;
using Dorlavex.FS.Models;
using NLog;

namespace Dorlavex.Query.Finance.CustomColumns
{
    public class CustomVarianceColumns
    {
        /// <summary>
        /// Mutated directly: placeholder columns are renamed and tagged, and every row gets
        /// variance values written into it.
        /// </summary>
        private readonly DataTable _queryResultTable;
        private readonly QueryXml _queryXml;
        /// <summary>
        /// Holds one number format per table column, indexed by ordinal, so it must stay aligned
        /// with the table's column order.
        /// </summary>
        private readonly List<string> _formatList;
        private readonly IQueryFlags _queryFlags;
        private readonly StatementWithDetails _statementWithDetails;
        private readonly bool _addFormatting;

        internal CustomVarianceColumns(DataTable queryResultTable, QueryXml queryXml, List<string> formatList, IQueryFlags queryFlags, StatementWithDetails statementWithDetails, bool addFormatting)
        {
            _queryResultTable = queryResultTable ?? throw new ArgumentNullException(nameof(queryResultTable));
            _queryXml = queryXml ?? throw new ArgumentNullException(nameof(queryXml));
            _formatList = formatList ?? throw new ArgumentNullException(nameof(formatList));
            _queryFlags = queryFlags ?? throw new ArgumentNullException(nameof(queryFlags));
            _statementWithDetails = statementWithDetails ?? throw new ArgumentNullException(nameof(statementWithDetails));
            _addFormatting = addFormatting;
        }

        internal void ApplyInPlace()
        {
            // Lazily filtered, so IsVariance is re-evaluated on each pass; columns of any other
            // type are ignored entirely.
            var varianceColumns = _queryXml.View.FinancialStatement.Columns.Where(IsVariance);
            var columnGroups = ResultTables.GetColumnGroups(_queryResultTable.Columns);
            foreach (var varianceColumn in varianceColumns)
            {
                foreach (var group in columnGroups)
                {
                    var (baseColumn, comparisonColumn) = GetBaseAndComparisonColumnNamesWithGroup(_queryXml, varianceColumn.Expression, group);
                    CalculateResultsForVarianceAndPercentageColumn(comparisonColumn, baseColumn, varianceColumn, group);         
                }
            }
        }

        /// <summary>
        /// Prefixes both headings with the group, so for group "G1" and heading "Actual" the result
        /// is "G1|Actual", matching the result table's column naming.
        /// </summary>
        private static (string Base, string Comparison) GetBaseAndComparisonColumnNamesWithGroup(QueryXml queryXml, string expression, string group = "~~Custom~~")
        {
            var (base_, comparison) = GetBaseAndComparisonColumnNames(queryXml, expression);
            return ($"{group}|{base_}", $"{group}|{comparison}");
        }

        public static (string Base, string Comparison) GetBaseAndComparisonColumnNames(QueryXml queryXml, string expression)
        {
            // Regex.Split includes captured groups in its output. "[A]-[B]" splits into "", "A",
            // "B", "", and dropping the empty strings leaves ["A","B"]. If nothing matches, the
            // whole expression is the only item and is used for both sides.
            var columIdentifiers = Regex.Split(expression, @"\[(.+)\]-\[(.+)\]").Where(item => !string.IsNullOrEmpty(item)).ToList();
            var baseColumnIdentifier = columIdentifiers.Last();
            // The left bracket is the comparison and the right bracket is the base. Single throws
            // unless exactly one statement column has each identifier.
            var comparisonColumnIdentifier = columIdentifiers.First();

            var baseColumnName = queryXml.View.FinancialStatement.Columns.Single(c => c.Identifier == baseColumnIdentifier).Heading;
            var comparisonColumnName = queryXml.View.FinancialStatement.Columns.Single(c => c.Identifier == comparisonColumnIdentifier).Heading;
            return (baseColumnName, comparisonColumnName);
        }

        private void CalculateResultsForVarianceAndPercentageColumn(string comparisonColumn, string baseColumn, FinancialColumn varianceColumn, string group = "~~Custom~~")
        {
            DataColumn varianceDatacolumn;

            var appendVarianceDataColumn = new DataColumn();

            // A value-and-percentage column claims two placeholders, a value one and a percentage
            // one. The other two types claim one, with the percentage flag deciding which
            // placeholder.
            if (IsValueAndPercentage(varianceColumn))
            {
                varianceDatacolumn = PopulateVarianceDataColumn(varianceColumn, false, group, comparisonColumn);
                appendVarianceDataColumn = PopulateVarianceDataColumn(varianceColumn, true, group, comparisonColumn);

                if (varianceDatacolumn != null && appendVarianceDataColumn != null)
                {
                    // Links the percentage column to the value column's new name, so they can be
                    // shown together.
                    appendVarianceDataColumn.ExtendedProperties.Add("AppendTo", varianceDatacolumn.ColumnName);
                }
            }else
            {
                varianceDatacolumn = PopulateVarianceDataColumn(varianceColumn, IsPercentageOnly(varianceColumn), group, comparisonColumn);
            }
            foreach (DataRow resultDataRow in _queryResultTable.AsEnumerable())
            {
                // Both cells are cast directly, so every row must hold a double in the base and
                // comparison columns.
                var comparisonColumnValue = (double)resultDataRow[comparisonColumn];
                var baseColumnValue = (double)resultDataRow[baseColumn];
                var (variance, variancePercentage) = VarianceAndPercentageColumns.CalculateVarianceAndVariancePercentage(comparisonColumnValue, baseColumnValue, resultDataRow, _queryFlags.IsFSInverseVariance, _statementWithDetails);
                if (varianceDatacolumn != null)
                {
                    // Percentage-only columns receive the percentage result; value-only and
                    // value-and-percentage columns receive the plain variance here.
                    resultDataRow[varianceDatacolumn] = IsPercentageOnly(varianceColumn) ? variancePercentage : variance;
                }
                if (IsValueAndPercentage(varianceColumn) && appendVarianceDataColumn != null)
                {
                    resultDataRow[appendVarianceDataColumn] =  variancePercentage;
                }                
            }
        }

        private DataColumn PopulateVarianceDataColumn(FinancialColumn column, bool isPercentage, string group, string comparisonColumnName)
        {
            var dataColumn = _queryResultTable.Columns[ResultTables.GetPlaceholderNameForColumn(column, isPercentage, group == "~~Custom~~" ? null: group)];
            // Returns null when no placeholder exists; the row loop then skips writing to it.
            if (dataColumn != null)
            {
                // Renamed to a heading-based name, so a second lookup with the same placeholder
                // name no longer finds it.
                dataColumn.ColumnName = GetVarianceColumnNameForQueryResultTable(column.Heading, isPercentage, group);
                dataColumn.ExtendedProperties.Add(isPercentage ? "IsVariancePercent" : "IsVariance", true);
                // Always tagged with the custom group marker, whatever group the column came from.
                dataColumn.ExtendedProperties.Add("Group", "~~Custom~~");
                if (_addFormatting)
                {
                    var comparisonColumn = _queryResultTable.Columns.IndexOf(comparisonColumnName);
                    // Percentages use a fixed two-decimal percent format. Value columns copy the
                    // comparison column's format, found by its group-prefixed name.
                    var format = isPercentage ? "#,##0.00%" : _formatList[comparisonColumn];
                    _formatList[dataColumn.Ordinal] = format;
                }                
            }

            return dataColumn;
        }

        public static bool IsValueOnly(FinancialColumn c) => c.Type == FinancialColumnType.VARIANCE_VALUE;
        public static bool IsPercentageOnly(FinancialColumn c) => c.Type == FinancialColumnType.VARIANCE_PERCENTAGE;
        public static bool IsValueAndPercentage(FinancialColumn c) => c.Type == FinancialColumnType.VARIANCE_VALUE_PERCENTAGE;
        public static bool IsVariance(FinancialColumn c) => IsValueOnly(c) || IsPercentageOnly(c) || IsValueAndPercentage(c);

        /// <summary>
        /// Percentage names put the heading first and append the suffix constant; value names put
        /// the prefix constant before the heading. Either way the group is added in front with a
        /// pipe.
        /// </summary>
        static string GetVarianceColumnNameForQueryResultTable(string name, bool isPercentage, string group) => $"{group}|{(isPercentage ? ToVariancePercentColumnName(name) : ToVarianceColumnName(name))}";

        static string ToVariancePercentColumnName(string name) => $"{name} {VarianceAndPercentageColumns.VARIANCE_PERCENT_SUFFIX}";

        static string ToVarianceColumnName(string name) => $"{VarianceAndPercentageColumns.VARIANCE_VALUE_PREFIX} {name}";
    }
}
