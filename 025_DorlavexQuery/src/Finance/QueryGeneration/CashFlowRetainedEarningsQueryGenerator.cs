/*
 * Specialises the finance query generator for cash-flow retained-earnings reports. Variance
 * columns use each budget mapping's profit-and-loss stream. The retained-earnings dimension is
 * added as a query level after base initialisation. Finally, every column's data point is given
 * the stream of its budget mapping.
 */
using System.Linq;
using Dorlavex.FS.Models;
using Dorlavex.Query.MeasureFormatting;
using Dorlavex.Query.QueryProcessing.Finance.Handlers;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public class CashFlowRetainedEarningsQueryGenerator : FinanceQueryGeneratorBase
    {
        public CashFlowRetainedEarningsQueryGenerator(IQueryContext context, IQueryRequest request, IQueryFlags flags,
            IDefinedPeriodRetriever definedPeriodRetriever) : base(context, request, flags, definedPeriodRetriever)
        {
        }

        protected override string VarianceStreamSelector(BudgetMapping budgetMapping)
        {
            return budgetMapping.ProfitAndLossStream;
        }

        protected override void Initialize(QueryXml inputQuery)
        {
            base.Initialize(inputQuery);

            AddRetainedEarningsLevel();
        }

        protected override void AdjustColumns()
        {
            var budgetMappingToStreamMap = BudgetMappings.ToDictionary(b => b.Name, b => b.ProfitAndLossStream);
            // Actuals columns carry this reserved mapping name. ToDictionary throws on duplicate
            // mapping names, and Add throws if a mapping already has this name.
            budgetMappingToStreamMap.Add("___ACTUALS___", "Profit and Loss");

            foreach (var column in NewQuery.Columns)
            {
                // An unknown mapping name leaves stream null, so that column gets a Stream built
                // from null.
                budgetMappingToStreamMap.TryGetValue(column.BudgetMappingName, out var stream);
                column.DataPointBase.Stream = new QueryXml.Stream(stream);
            }
        }
    }
}
