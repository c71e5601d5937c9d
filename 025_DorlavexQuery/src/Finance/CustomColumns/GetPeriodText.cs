/*
 * Produces the period caption for a query. It returns a budget-period marker when the budget-title
 * check says to, and otherwise the current period text with at most one earlier period added in
 * parentheses.
 */
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.Query.Finance.CustomColumns
{
    public class PeriodTextGeneratorQuery : IQuery<string>
    {
        public string CurrentPeriodText { get; set; }
        public string PreviousPeriodText { get; set; }
        public string PriorPreviousPeriodText { get; set; }
        public QueryXml QueryXml { get; set; }
    }

    public class PeriodTextGenerator : IQueryHandler<PeriodTextGeneratorQuery, string>
    {
        public string Handle(PeriodTextGeneratorQuery query)
        {
            // This check comes first, so when it passes the period texts are not used at all.
            var replaceWithBudgetName = new ShouldReplaceTitleForBudgetPeriod().Handle(new ShouldReplaceTitleForBudgetPeriodQuery {QueryXml = query.QueryXml});

            if (replaceWithBudgetName)
            {
                return "~~bPeriod~~";
            }

            var text = query.CurrentPeriodText ?? "";
            // IncludePrevious wins over IncludePriorPrevious and is appended even when empty. For
            // example, "P2" with previous "P1" gives "P2 (P1)", while an empty prior-previous text
            // is skipped.
            if (query.QueryXml.View.IncludePrevious)
            {
                text = $"{text} ({query.PreviousPeriodText})";
            }
            else if (query.QueryXml.View.IncludePriorPrevious && !string.IsNullOrEmpty(query.PriorPreviousPeriodText))
            {
                text = $"{text} ({query.PriorPreviousPeriodText})";
            }

            return text;
        }
    }
}
