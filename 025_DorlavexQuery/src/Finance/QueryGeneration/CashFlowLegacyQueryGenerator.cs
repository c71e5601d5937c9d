/*
 * Builds a legacy cash flow query that differs from the base setup only by adding the non-cash
 * account selection and by returning one fixed variance stream value for every budget mapping.
 */
using Dorlavex.FS.Models;
using Dorlavex.QueryModels;

using static System.Linq.Enumerable;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public class CashFlowLegacyQueryGenerator : FinanceQueryGeneratorBase
    {
        public CashFlowLegacyQueryGenerator(IQueryContext context, IQueryRequest request, IQueryFlags flags, IDefinedPeriodRetriever definedPeriodRetriever) : base(context, request, flags, definedPeriodRetriever)
        {
        }

        protected override string VarianceStreamSelector(BudgetMapping budgetMapping)
        {
            return "_NONE__SELECTED_";
        }

        protected override void Initialize(QueryXml inputQuery)
        {
            base.Initialize(inputQuery);
            CashFlowQueryGenerator.AddAccountSelection(Context, OriginalQueryRequest, NewQuery, false);
        }
    }
}
