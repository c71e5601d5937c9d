/*
 * Builds the opening cash balance part of a cash flow query. The cash account selection is added,
 * and each column is rewritten to read its balance-sheet stream from the epoch up to the day
 * before its original start.
 */
using System.Linq;

using Dorlavex.Database.Metadata;
using Dorlavex.FS.Models;
using Dorlavex.QueryModels;

using static Dorlavex.QueryModels.QueryXml;

using Moment = Dorlavex.QueryModels.QueryXml.Moment;
using MetadataMoment = Dorlavex.Database.Metadata.Moment;
using Stream = Dorlavex.QueryModels.QueryXml.Stream;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public class CashFlowOpeningBalanceQueryGenerator : FinanceQueryGeneratorBase
    {
        public CashFlowOpeningBalanceQueryGenerator(IQueryContext context, IQueryRequest request, IQueryFlags flags, IDefinedPeriodRetriever definedPeriodRetriever) : base(context, request, flags, definedPeriodRetriever)
        {
        }

        protected override string VarianceStreamSelector(BudgetMapping budgetMapping)
        {
            return budgetMapping.BalanceSheetStream;
        }

        protected override void Initialize(QueryXml inputQuery)
        {
            base.Initialize(inputQuery);
            // Passing true selects cash accounts, unlike the other cash flow generators.
            CashFlowQueryGenerator.AddAccountSelection(Context, OriginalQueryRequest, NewQuery, true);
        }

        protected override void AdjustColumns()
        {
            var streams = BudgetMappings.ToDictionary(b => b.Name, b => b.BalanceSheetStream);
            // A mapping name missing from this map gives a stream built from null, as in the other
            // generators.
            streams.Add("___ACTUALS___", "Balance Sheet");

            foreach (Column c in NewQuery.Columns)
            {
                streams.TryGetValue(c.BudgetMappingName, out string stream);
                var dataPoint = c.DataPointBase;
                dataPoint.Stream = new Stream(stream);
                // The new end must be read from the original start before the start is
                // overwritten. For a column over 2023-07-01 to 2023-09-30 the result is epoch to
                // 2023-06-30, the balance just before the period.
                var newEnd = dataPoint.MomentStart.ToDateTime().AddDays(-1);
                dataPoint.MomentStart = new Moment
                {
                    IsOffset = false,
                    Day = MetadataMoment.Epoch.Day,
                    Month = MetadataMoment.Epoch.Month,
                    Year = MetadataMoment.Epoch.Year
                };
                dataPoint.MomentEnd = new Moment
                {
                    IsOffset = false,
                    Day = newEnd.Day,
                    Month = newEnd.Month,
                    Year = newEnd.Year
                };
            }
        }
    }
}
