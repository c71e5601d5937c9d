using System.Linq;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.Query.Finance.CustomColumns
{
    public class ShouldReplaceTitleForBudgetPeriodQuery : IQuery<bool>
    {
        public QueryXml QueryXml { get; set; }
    }

    public class ShouldReplaceTitleForBudgetPeriod : IQueryHandler<ShouldReplaceTitleForBudgetPeriodQuery, bool>
    {
        public bool Handle(ShouldReplaceTitleForBudgetPeriodQuery query)
        {
            // If this is a matrix, don't bother.
            if (query.QueryXml.Matrix != null) return false;

            // If displaying periods or last periods, don't bother
            if (query.QueryXml.View.IncludeLastPeriod || query.QueryXml.View.IncludePeriods) return false;

            // QueryXml.Columns is read without a null check, so it must be set.
            if (query.QueryXml.Columns.Any())
            {
                // We're overwriting, so ignore this if there are custom columns
                return false;
            }

            // Budget period needs to be selected
            // For specific streams - have to have either accounts in a budget stream or budgetmappings
            // For profit and loss, at least one stream needs to be selected
            if (query.QueryXml.View.FinancialStatement?.BudgetPeriod != null && query.QueryXml.View.IsProfitAndLoss() && query.QueryXml.View.IncludeStream)
            {
                // Both lists are read without null checks, so they must be non-null even when
                // empty.
                if (query.QueryXml.View.VarianceStreams.Any() || query.QueryXml.View.BudgetMappings.Any())
                {
                    return true;
                }
            }

            return false;
        }
    }
}
