/*
 * Sets up a legacy balance-sheet trial balance query over the Account dimension. Initialize runs
 * the base setup and then replaces NewQuery with the builder's settings. These select the Balance
 * Sheet stream, show totals, sort ascending on the first column, clear the levels, turn off
 * last-period, previous, prior-previous, stream and variance output, and drop the matrix.
 * AdjustColumns sets every column's start to the epoch, so each column covers the span from the
 * epoch to its own end.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Models;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public class TrialBalanceLegacyBSQueryGenerator : FinanceQueryGeneratorBase
    {
        public TrialBalanceLegacyBSQueryGenerator(IQueryContext context, IQueryRequest request, IQueryFlags flags, IDefinedPeriodRetriever definedPeriodRetriever)
            : base(context, request, flags, definedPeriodRetriever) { }

        /// <summary>
        /// Returns the same fixed selector whatever the mapping.
        /// </summary>
        protected override string VarianceStreamSelector(BudgetMapping budgetMapping)
        {
            return "_NONE__SELECTED_";
        }

        protected override void Initialize(QueryXml inputQuery)
        {
            base.Initialize(inputQuery);

            NewQuery = new QueryXmlBuilder(NewQuery)
                .WithStream("Balance Sheet")
                .WithHideTotal(false)
                .WithDimension("Account")
                .WithCodeProperty("Account")
                .WithIncludePeriods(true)
                .WithSortColumn(0)
                .WithSortDescending(false)
                .ClearLevels()
                .WithIncludeLastPeriod(false)
                .WithIncludePrevious(false)
                .WithIncludePriorPrevious(false)
                .WithIncludeStream(false)
                .WithIncludeVariance(false);

            NewQuery.Matrix = null;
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
