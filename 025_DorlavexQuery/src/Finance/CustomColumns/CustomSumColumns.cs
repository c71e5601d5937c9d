/*
 * Fills the SUM-type financial statement columns of a query result table in place. ApplyInPlace
 * first passes over every SUM column and result group: it renames each placeholder column to
 * "group|heading", tags it, and can copy a number format onto it. The second pass finds those
 * columns by their new names, so the two passes must run in this order. Rows are grouped by every
 * selected dimension except the statement's top level. Each row group therefore holds the
 * statement lines for one combination of the other dimensions. A plain line gets the sum of two
 * source columns. A calculation line evaluates its NCalc expression over other lines' sums, in
 * dependency order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Dorlavex.FS.Calculation.Expressions;
using Dorlavex.FS.Models;
using Dorlavex.Query.Finance.Statement;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.FinancialStatement;

namespace Dorlavex.Query.Finance.CustomColumns
{
    public class CustomSumColumns
    {
        private const double ZERO = 0d;

        private readonly DataTable _queryResultTable;
        private readonly int _level;
        private readonly QueryXml _queryXml;
        private readonly StatementWithDetails _statement;
        /// <summary>
        /// Format strings indexed by table column ordinal. The list is changed in place when
        /// _addFormatting is set.
        /// </summary>
        private readonly List<string> _formatList;
        private readonly bool _addFormatting;

        internal CustomSumColumns(DataTable queryResultTable, int level, QueryXml queryXml, StatementWithDetails statement, List<string> formatList, bool addFormatting)
        {
            _queryResultTable = queryResultTable ?? throw new ArgumentNullException(nameof(queryResultTable));
            _level = level;
            _queryXml = queryXml ?? throw new ArgumentNullException(nameof(queryXml));
            _statement = statement ?? throw new ArgumentNullException(nameof(statement));
            _formatList = formatList ?? throw new ArgumentNullException(nameof(formatList));
            _addFormatting = addFormatting;
        }

        internal void ApplyInPlace()
        {
            var sumColumns = _queryXml.View.FinancialStatement.Columns.Where(IsSum).ToArray();

            //-- Sum PlaceHolder Columns aren't aggregateable, so we'll need to do the work over each specific group.
            var groupNames = ResultTables.GetColumnGroups(_queryResultTable.Columns);

            //-- Perform a dry-run, generating the placeholder columns.
            foreach (var sumColumn in sumColumns)
            {
                foreach (var group in groupNames)
                {
                    var (_, calculationColumnName) = GetColumnNamesWithGroup(_queryXml, sumColumn.Expression, group);
                    PopulateSumDataColumn(sumColumn.Heading, sumColumn, group, calculationColumnName);
                }
            }

            //-- Perform the actual column selection and calculation.
            var names = QueryXmlUtils.GetDimensions(_queryXml).ToList().Take(_level).ToList();

            var nameAndColumnNames = QueryProcessing.Utilities.GetLevelWithColumnNames(names);

            // Exactly one of those levels must be the statement's top-level dimension, because
            // Single throws otherwise. That column holds each row's statement line name.
            var sectionLevelColumnName = nameAndColumnNames.Single(t => t.Level == _statement.TopLevelDimension).ColumnName;

            // The remaining level columns form the row key, so rows that differ only in statement
            // line fall into one group.
            var rowGroupBys = nameAndColumnNames.Where(t => t.Level != _statement.TopLevelDimension).Select(t => t.ColumnName).ToArray();

            var selector = QueryProcessing.Utilities.MakeRowKeySelector(rowGroupBys);

            var resultSetGroup = _queryResultTable.AsEnumerable().GroupBy(selector).ToArray();

            foreach (var sumColumn in sumColumns)
            {
                foreach (var group in groupNames)
                {
                    var (firstSumColumnName, calculationSumColumnName) = GetColumnNamesWithGroup(_queryXml, sumColumn.Expression, group);

                    // Found by the "group|heading" name that the first pass gave it.
                    var sumDataColumn = _queryResultTable.Columns.Cast<DataColumn>().Single(col => col.ColumnName == GetColumnName(group, sumColumn.Heading));

                    CalculateResults(resultSetGroup, sectionLevelColumnName, firstSumColumnName, calculationSumColumnName, sumDataColumn);
                }
            }
        }

        private static (string firstSumColumnName, string calculationSumColumnName) GetColumnNamesWithGroup(QueryXml queryXml, string expression, string group = "~~Custom~~")
        {
            var (firstColumnHeading, calculationColumnHeading) = GetColumnNames(queryXml, expression);

            return ($"{group}|{firstColumnHeading}", $"{group}|{calculationColumnHeading}");
        }

        private static (string firstSumColumnName, string calculationSumColumnName) GetColumnNames(QueryXml queryXml, string expression)
        {
            // Example: "[R]+[B]" splits into "", "R", "B", "" because the pattern's captures are
            // kept. Dropping the empty items leaves [R, B], so firstColumnIdentifier is B and
            // secondColumnIdentifier is R. Their headings are then looked up among the statement
            // columns.
            var columnIdentifiers = Regex.Split(expression, @"\[(.+)\]\+\[(.+)\]").Where(item => !string.IsNullOrEmpty(item)).ToList();

            var firstColumnIdentifier = columnIdentifiers.Last();
            var secondColumnIdentifier = columnIdentifiers.First();

            var firstColumnHeading = queryXml.View.FinancialStatement.Columns.Single(c => c.Identifier == firstColumnIdentifier).Heading;
            var calculationColumnHeading = queryXml.View.FinancialStatement.Columns.Single(c => c.Identifier == secondColumnIdentifier).Heading;

            return (firstColumnHeading , calculationColumnHeading);
        }

        private void CalculateResults(IEnumerable<IGrouping<QueryProcessing.Utilities.RowKey, DataRow>> groups, string statementColumnName, string firstColumn,
            string secondColumn, DataColumn sumDataColumn)
        {
            // Filtered once per call, then matched against each row's statement line name.
            var calculationStatementDetails = _statement.Details.Where(item => item.IsCalculation).ToArray();

            foreach (var rows in groups)
            {
                // Every line that an expression references comes before the line that references
                // it, so its sum cell is already filled.
                foreach (var row in OrderByReferences(rows, statementColumnName))
                {
                    var statement = calculationStatementDetails.SingleOrDefault(detail => detail.Name == row[statementColumnName].ToString());

                    if (statement is { } statementDetail)
                    {
                        var expression = statementDetail.Expression;
                        var parsedExpression = statementDetail.ParsedExpression;
                        // A fresh expression is built for each row with caching turned off. Its
                        // Parameters are filled below, before Evaluate.
                        var formulaForNCalc = new NCalc.Expression(expression, NCalc.ExpressionOptions.NoCache);

                        foreach (var keyword in parsedExpression.Keywords)
                        {
                            ReplaceIdentifierWithValue(rows, statementColumnName, keyword.Content, sumDataColumn.ColumnName, formulaForNCalc);
                        }

                        foreach (var functionCall in parsedExpression.FunctionCalls)
                        {
                            ReplaceIdentifierWithValue(rows, statementColumnName, functionCall.Content, sumDataColumn.ColumnName, formulaForNCalc);
                        }

                        // This reads other rows' sum cells, which the row ordering computes before
                        // this row.
                        row[sumDataColumn] = Convert.ToDouble(formulaForNCalc.Evaluate());
                    }
                    else
                    {
                        // A null source cell counts as zero. Example: 120.5 and null give 120.5.
                        var firstColumnValue = row.Field<double?>(firstColumn) ?? ZERO;
                        var secondColumnValue = row.Field<double?>(secondColumn) ?? ZERO;

                        row[sumDataColumn] = firstColumnValue + secondColumnValue;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the rows in depth-first post-order. Before a row is added, each row that its
        /// calculation expression references within the same group is visited, through both
        /// keywords and function calls.
        /// </summary>
        private List<DataRow> OrderByReferences(IEnumerable<DataRow> rows, string statementColumnName)
        {
            var ordered = new List<DataRow>();
            var visited = new HashSet<DataRow>();

            void Visit(DataRow row)
            {
                // A row is marked on entry, so any second visit returns at once, even one reached
                // through a reference cycle. This ends the recursion and adds each row exactly
                // once.
                if (!visited.Add(row))
                {
                    return;
                }

                var detail = _statement.Details.Where(d => d.IsCalculation).SingleOrDefault(d => d.Name == row[statementColumnName].ToString());
                if (detail is { })
                {
                    var identifiers = detail.ParsedExpression.Keywords.Select(k => k.Content)
                        .Concat(detail.ParsedExpression.FunctionCalls.Select(f => f.Content));
                    foreach (var identifier in identifiers)
                    {
                        // An identifier that matches a statement detail's Identifier resolves to
                        // that detail's Name. Otherwise the identifier itself is used as the line
                        // name.
                        var code = _statement.Details.SingleOrDefault(d => d.Identifier == identifier)?.Name ?? identifier;
                        var referenced = rows.SingleOrDefault(r => r[statementColumnName].ToString() == code);
                        if (referenced != null)
                        {
                            Visit(referenced);
                        }
                    }
                }

                ordered.Add(row);
            }

            foreach (var row in rows)
            {
                Visit(row);
            }

            return ordered;
        }

        /// <summary>
        /// Sets the expression parameter named by identifier to the referenced line's value in the
        /// sum column of the same group. The value is zero when no line in the group matches. The
        /// identifier resolves to a line name the same way as in OrderByReferences.
        /// </summary>
        private void ReplaceIdentifierWithValue(
            IEnumerable<DataRow> rows,
            string statementLevelColumnName,
            string identifier,
            string sumDataColumnName,
            NCalc.Expression ncalcExpression)
        {
            var identifierRowCode = _statement.Details.SingleOrDefault(d => d.Identifier == identifier)?.Name ?? identifier;
            var identifierRow = rows.SingleOrDefault(r => r[statementLevelColumnName].ToString() == identifierRowCode);
            ncalcExpression.Parameters[identifier] = identifierRow == null ? ZERO : identifierRow[sumDataColumnName];
        }

        private void PopulateSumDataColumn(string columnName, FinancialColumn column, string group, string comparisonColumnName)
        {
            // The custom group maps to a null group when the placeholder name is built. The name
            // indexer gives null when the table has no such column, and the column is then
            // skipped.
            var sumDataColumn = _queryResultTable.Columns[ResultTables.GetPlaceholderNameForColumn(column, false, group == "~~Custom~~" ? null : group)];

            if (sumDataColumn is { })
            {
                // Give the placeholder the actual name & column extended properties
                sumDataColumn.ColumnName = GetColumnName(group, columnName);
                sumDataColumn.ExtendedProperties.Add("IsSum", true);
                // An empty group is recorded as "~~Custom~~".
                sumDataColumn.ExtendedProperties.Add("Group", group != "" ? group : "~~Custom~~");

                if (this._addFormatting)
                {
                    // The format of the matching calculation column, found by its "group|heading"
                    // name, is copied into the sum column's slot in the format list.
                    var comparisonColumnIndex = _queryResultTable.Columns.IndexOf(comparisonColumnName);
                    var format = _formatList[comparisonColumnIndex];
                    _formatList[sumDataColumn.Ordinal] = format;
                }
            }
        }

        public static bool IsSum(FinancialColumn column) => column.Type == FinancialColumnType.SUM;

        private static string GetColumnName(string @group, string name) => group + "|" + name;
    }
}
