/*
 * Picks the row formatter for a query: a ConditionalFormatter only for the Grid kind with a query
 * that is not financial statements and at least one rule; any other case, including null config or
 * rules, gets one that does nothing, so callers can always call Apply.
 */
using System.Linq;
using FluentValidation;
using Dorlavex.QueryModels;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ConditionalFormatting
{
    public static class ConditionalFormatterFactory
    {
        public static IConditionalFormatter Create(Dorlavex.QueryModels.ConditionalFormatting cfConfig, System.Data.DataColumnCollection queryResultColumns, bool isFSQuery, string kind)
        {
            var isConditionalFormattingApplicable = kind == "Grid" && !isFSQuery;
            var hasDefinedConditionalFormattingRules = cfConfig?.Rules != null && cfConfig.Rules.Any();
            if (isConditionalFormattingApplicable && hasDefinedConditionalFormattingRules)
            {
                return new ConditionalFormatter(cfConfig.Rules, queryResultColumns, new ConditionalFormattingColourValidator());
            }

            return new NoOpConditionalFormatter();
        }
    }
}
