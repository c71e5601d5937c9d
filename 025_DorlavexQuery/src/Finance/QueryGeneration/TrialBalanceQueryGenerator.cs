/*
 * Sets up a balance-sheet trial balance query. Initialize runs the base setup, selects the Balance
 * Sheet stream and shows net-zero lines. It turns off the last-period, previous, prior-previous,
 * stream and variance output, and includes periods only when the input query has no matrix.
 * AdjustColumns sets each column's start to the epoch with no offset, so each column runs from the
 * epoch to its own end. VarianceStreamSelector returns one fixed value for any mapping.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Models;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public class TrialBalanceQueryGenerator : FinanceQueryGeneratorBase
    {
        public TrialBalanceQueryGenerator(IQueryContext context, IQueryRequest request, IQueryFlags flags, IDefinedPeriodRetriever definedPeriodRetriever)
            : base(context, request, flags, definedPeriodRetriever) { }

        protected override string VarianceStreamSelector(BudgetMapping budgetMapping)
        {
            return "_NONE__SELECTED_";
        }

        protected override void Initialize(QueryXml inputQuery)
        {
            base.Initialize(inputQuery);

            NewQuery = new QueryXmlBuilder(NewQuery)
                .WithStream("Balance Sheet")
                .WithIncludePeriods(!inputQuery.HasMatrix())
                .WithShowNetZero(true)
                .WithIncludeLastPeriod(false)
                .WithIncludePrevious(false)
                .WithIncludePriorPrevious(false)
                .WithIncludeStream(false)
                .WithIncludeVariance(false);
        }

        protected override void AdjustColumns()
        {
            foreach (var column in NewQuery.Columns)
            {
                var dataPoint = column.DataPointBase;

                dataPoint.MomentStart = new QueryXml.Moment { IsOffset = false, Day = Moment.Epoch.Day, Month = Moment.Epoch.Month, Year = Moment.Epoch.Year };
            }
        }
    }
}
