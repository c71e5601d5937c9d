/*
 * Builds a legacy profit and loss cash flow query. The non-cash account selection is added, then
 * the query is rebuilt with Category as dimension and code property on the Profit and Loss stream.
 * Every budget mapping yields the same fixed variance stream value.
 */
using Dorlavex.FS.Models;
using Dorlavex.QueryModels;

using static System.Linq.Enumerable;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public class CashFlowLegacyPAndLQueryGenerator : FinanceQueryGeneratorBase
    {
        public CashFlowLegacyPAndLQueryGenerator(IQueryContext context, IQueryRequest request, IQueryFlags flags, IDefinedPeriodRetriever definedPeriodRetriever) : base(context, request, flags, definedPeriodRetriever)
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
            NewQuery = new QueryXmlBuilder(NewQuery).WithDimension("Category").WithCodeProperty("Category").WithStream("Profit and Loss");
        }
    }
}
