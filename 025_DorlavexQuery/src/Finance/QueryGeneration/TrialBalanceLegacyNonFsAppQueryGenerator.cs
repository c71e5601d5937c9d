/*
 * Builds a legacy trial balance query for the Trial Balance stream in Period mode over the Account
 * dimension. GenerateFrom runs the base Initialize and then returns the builder's result directly.
 * That result shows totals, has its levels cleared and sorts ascending on the first column.
 */
using Dorlavex.FS.Models;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public class TrialBalanceLegacyNonFsAppQueryGenerator : FinanceQueryGeneratorBase
    {
        public TrialBalanceLegacyNonFsAppQueryGenerator(IQueryContext context, IQueryRequest request, IQueryFlags flags, IDefinedPeriodRetriever definedPeriodRetriever)
            : base(context, request, flags, definedPeriodRetriever) { }

        protected override string VarianceStreamSelector(BudgetMapping budgetMapping)
        {
            return "_NONE__SELECTED_";
        }

        public override QueryXml GenerateFrom(QueryXml inputQuery)
        {
            base.Initialize(inputQuery);

            return new QueryXmlBuilder(NewQuery)
                .WithMode("Period")
                .WithHideTotal(false)
                .WithStream("Trial Balance")
                .WithDimension("Account")
                .WithCodeProperty("Account")
                .ClearLevels()
                .WithSortColumn(0)
                .WithSortDescending(false);
        }
    }
}
