/*
 * Builds the balance-sheet part of a cash flow query. After the base setup it adds the non-cash
 * account selection and points each column at its budget mapping's balance-sheet stream, or
 * Balance Sheet for actuals.
 */
using System.Linq;

using Dorlavex.FS.Models;
using Dorlavex.QueryModels;

using static Dorlavex.QueryModels.QueryXml;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public class CashFlowBSQueryGenerator : FinanceQueryGeneratorBase
    {
        public CashFlowBSQueryGenerator(IQueryContext context, IQueryRequest request, IQueryFlags flags, IDefinedPeriodRetriever definedPeriodRetriever) : base(context, request, flags, definedPeriodRetriever)
        {
        }

        protected override string VarianceStreamSelector(BudgetMapping budgetMapping)
        {
            return budgetMapping.BalanceSheetStream;
        }

        protected override void Initialize(QueryXml inputQuery)
        {
            base.Initialize(inputQuery);
            CashFlowQueryGenerator.AddAccountSelection(Context, OriginalQueryRequest, NewQuery, false);
        }

        /// <summary>
        /// Dates are left as given and only the stream changes. A mapping name missing from the map
        /// gives a stream built from null.
        /// </summary>
        protected override void AdjustColumns()
        {
            var streams = BudgetMappings.ToDictionary(b => b.Name, b => b.BalanceSheetStream);
            streams.Add("___ACTUALS___", "Balance Sheet");

            foreach (Column c in NewQuery.Columns)
            {
                streams.TryGetValue(c.BudgetMappingName, out string stream);
                var dataPoint = c.DataPointBase;
                dataPoint.Stream = new Stream(stream);
            }
        }
    }
}
