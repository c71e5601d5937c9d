/*
 * Builds a budget period caption and substitutes it for every ~~bPeriod~~ token in a column name.
 * Each period is rendered through SimplePeriodTextGenerator. The base period always appears, the
 * variance period appears in parentheses only when the view includes previous, and the budget
 * period appears in square brackets.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.QueryModels;
using Shared.CQS;
using static Dorlavex.QueryModels.QueryXml;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements.CustomColumns
{
    internal class BudgetPeriodColumnNameReplacer : IQueryHandler<BudgetPeriodColumnNameReplacerQuery, string>
    {
        public string Handle(BudgetPeriodColumnNameReplacerQuery query)
        {
            // FinancialStatement may be null, in which case the budget period passed on below is
            // null too.
            Period budgetPeriod = query.QueryXml.View.FinancialStatement?.BudgetPeriod;
            string basePeriodText = GetPeriodText(query.DatabaseMetadata, query.QueryXml, query.QueryXml.View.BasePeriod);
            string priorCompareText = query.QueryXml.View.IncludePrevious
                                          ? GetPeriodText(query.DatabaseMetadata, query.QueryXml, query.QueryXml.View.VariancePeriod)
                                          : null;
            string budgetText = GetPeriodText(query.DatabaseMetadata, query.QueryXml, budgetPeriod);
            // For example, base text B, variance text V and budget text G give "B (V) [G]" when
            // previous is included, and "B [G]" otherwise.
            string budgetPeriodText =
                query.QueryXml.View.IncludePrevious
                    ? basePeriodText + " (" + priorCompareText + ") [" + budgetText + "]"
                    : basePeriodText + " [" + budgetText + "]";
            return query.ColumnName.Replace("~~bPeriod~~", budgetPeriodText);
        }

        /// <summary>
        /// Creates a new generator for each call. The period type comes from the view's base
        /// period, not from the period passed here.
        /// </summary>
        private static string GetPeriodText(DatabaseMetadata databaseMetadata, QueryXml queryXml, Period period)
        {
            return new SimplePeriodTextGenerator().Handle(new SimplePeriodTextGeneratorQuery()
            {
                DatabaseMetadata = databaseMetadata,
                QueryXml = queryXml,
                Period = period
            });
        }
    }
}
