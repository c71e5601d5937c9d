/*
 * Colours cells of a result row according to conditional formatting rules. The constructor
 * resolves each rule's target and compare columns to result column names, by ordinal or by ID, and
 * maps its condition to an operator. It drops rules with neither a fixed value nor a compare
 * column, orders the rest by Order, and validates every colour, throwing one NotValidException
 * that lists all colour errors. Apply then compares cells with NCalc, and a cell takes the style
 * of the first rule that matches it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using NCalc;
using EvaluateOptions = NCalc.ExpressionOptions;
using static Dorlavex.Models.TableResult;
using Dorlavex.QueryModels;
using Shared.Exceptions;
using Shared.Extensions.Validation;
using Shared.Validation;

using FluentValidation;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ConditionalFormatting
{
    internal class ConditionalFormatter : IConditionalFormatter
    {
        /// <summary>
        /// Rule form used at apply time, with columns already resolved against the result and the
        /// operator already in NCalc text.
        /// </summary>
        private class OperatingRule
        {
            public int Order { get; set; }
            public string Condition { get; set; }
            public IList<string> Columns { get; set; }
            public Colour Colour { get; set; }
            public string Value { get; set; }
            public string CompareColumn { get; set; }
        }

        private static Dictionary<ConditionalFormattingCondition, string> ConditionToOperatorMap = new Dictionary<ConditionalFormattingCondition, string>
        {
            { ConditionalFormattingCondition.Equal, "==" },
            { ConditionalFormattingCondition.NotEqual, "!=" },
            { ConditionalFormattingCondition.GreaterThan, ">" },
            { ConditionalFormattingCondition.GreaterThanOrEqual, ">=" },
            { ConditionalFormattingCondition.LessThan, "<" },
            { ConditionalFormattingCondition.LessThanOrEqual, "<=" },
        };

        /// <summary>
        /// Held in ascending Order; since a cell keeps the first style added to it, the lower Order
        /// wins.
        /// </summary>
        private readonly IList<OperatingRule> _rules;

        public static string GetComparisonOperator(ConditionalFormattingCondition cfCondition)
        {
            // Conditions outside the six mapped comparisons throw ArgumentException while rules
            // are built, before any row is touched.
            if (!ConditionToOperatorMap.TryGetValue(cfCondition, out var comparisonOperator))
            {
                throw new ArgumentException($"{cfCondition} is not supported by conditional formatting.");
            }

            return comparisonOperator;
        }

        public static string GetColumnID(DataColumnCollection queryResultColumns, ConditionalFormattingColumn cfColumn, bool useColumnIndex)
        {
            var qrColumnsList = queryResultColumns.Cast<DataColumn>();

            // A column that does not resolve gives null; the constructor filters null target
            // columns out.
            var queryColumn = useColumnIndex ?
                qrColumnsList.SingleOrDefault(f => f.Ordinal == cfColumn.Index)
                : qrColumnsList.SingleOrDefault(qc => qc.ColumnName == cfColumn.ID);

            return queryColumn?.ColumnName;
        }

        public ConditionalFormatter(IList<ConditionalFormattingRule> rules, DataColumnCollection queryResultColumns, IValidator<Colour> cfColourValidator)
        {
            // A rule's condition is mapped before the filter, so an unsupported condition throws
            // even on a rule that would be dropped; a compare column that does not resolve becomes
            // null and drops the rule if Value is also null.
            _rules = rules
                .Select(r => new OperatingRule
                {
                    Columns = r.Columns.Select(c => GetColumnID(queryResultColumns, c, r.UseColumnIndex)).Where(c => c != null).ToList(),
                    Order = r.Order,
                    Condition = GetComparisonOperator(r.Condition),
                    Colour = r.Colour,
                    Value = r.Value,
                    CompareColumn = r.CompareColumn != null ? GetColumnID(queryResultColumns, r.CompareColumn, r.UseColumnIndex) : null
                })
                .Where(r => r.Value != null || r.CompareColumn != null)
                .OrderBy(r => r.Order)
                .ToList();

            var colourErrors = _rules.SelectMany(rule => cfColourValidator.ValidateAndReturnMessages(rule.Colour)).ToList();
            if (colourErrors.Any())
            {
                throw new NotValidException(new Report("Colour", "query", colourErrors));
            }
        }

        public void Apply(Row row)
        {
            foreach (var rule in _rules)
            {
                foreach (var colName in rule.Columns)
                {
                    // A cell already styled by an earlier rule is skipped.
                    if (!row.Styles.ContainsKey(colName))
                    {
                        try
                        {
                            var ruleValue = row.Values[colName];
                            // When CompareColumn is set it takes precedence over Value.
                            var comparisonValue = rule.CompareColumn == null ? rule.Value : row.Values[rule.CompareColumn];
                            // Operands go in as parameters rather than being spliced into the
                            // text, so cell values are never read as expression syntax.
                            var expression = new Expression($"[left] {rule.Condition} [right]", EvaluateOptions.NoCache);
                            expression.Parameters["left"] = ToOperand(ruleValue);
                            expression.Parameters["right"] = ToOperand(comparisonValue);
                            if (Convert.ToBoolean(expression.Evaluate()))
                            {
                                row.Styles.Add(colName, new Styles
                                {
                                    ConditionalFormatting = rule.Colour
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure is rethrown wrapped, with the original as the inner
                            // exception, so one bad cell aborts Apply for the whole row.
                            throw new Exception("An error occurred applying conditional formatting", ex);
                        }
                    }
                }
            }
        }

        private static object ToOperand(object value)
        {
            // Numeric text becomes a decimal so the comparison is numeric: " 10" against "9" is 10
            // > 9, not a string comparison. Text that does not parse, and non-string values, pass
            // through unchanged.
            if (value is string text && decimal.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                return number;
            }

            return value;
        }
    }
}
