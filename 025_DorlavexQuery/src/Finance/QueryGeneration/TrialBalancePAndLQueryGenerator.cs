/*
 * Sets up a profit-and-loss trial balance query in which each column starts the day after the last
 * financial year end strictly before that column's end, or at the epoch. Initialize selects the
 * Profit and Loss stream and shows net-zero lines. It turns off the last-period, previous,
 * prior-previous, stream and variance output, and includes periods only when the input query has
 * no matrix. AddRetainedEarningsLevel then runs on the built query. AdjustColumns reads the
 * database's financial year bands and bounds the year ends by the latest column end.
 */
using System;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Handlers.FinancialYearBand;
using Dorlavex.FS.Models;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public class TrialBalancePAndLQueryGenerator : FinanceQueryGeneratorBase
    {
        public TrialBalancePAndLQueryGenerator(IQueryContext context, IQueryRequest request, IQueryFlags flags, IDefinedPeriodRetriever definedPeriodRetriever)
            : base(context, request, flags, definedPeriodRetriever) { }

        protected override string VarianceStreamSelector(BudgetMapping budgetMapping)
        {
            return "_NONE__SELECTED_";
        }

        protected override void Initialize(QueryXml inputQuery)
        {
            base.Initialize(inputQuery);

            NewQuery = new QueryXmlBuilder(NewQuery)
                .WithStream("Profit and Loss")
                .WithIncludePeriods(!inputQuery.HasMatrix())
                .WithShowNetZero(true)
                .WithIncludeLastPeriod(false)
                .WithIncludePrevious(false)
                .WithIncludePriorPrevious(false)
                .WithIncludeStream(false)
                .WithIncludeVariance(false);
            AddRetainedEarningsLevel();
        }

        protected override void AdjustColumns()
        {
            var yearBands = OriginalQueryRequest.FinancialStatementService.FinancialYearBandService.GetFinancialYearBandsByDatabaseID.Handle(
                new GetFinancialYearBandsByDatabaseIDQuery { DatabaseID = OriginalQueryRequest.DatabaseID });
            var maxDateTime = NewQuery.Columns.Max(c =>
            {
                var ime = c.DataPointBase.MomentEnd;
                return new DateTime(ime.Year, ime.Month, ime.Day);
            }
            );

            var yearEnds = FinanceUtilities.GetFinancialYearEnds(yearBands, maxDateTime);

            foreach (var column in NewQuery.Columns)
            {
                var momentEnd = column.DataPointBase.MomentEnd;

                var columnEnd = new DateTime(momentEnd.Year, momentEnd.Month, momentEnd.Day);
                // Columns with no year end before their end start at the epoch.
                var startDate = yearEnds.Any(d => d < columnEnd) ? yearEnds.Where(d => d < columnEnd).Max().AddDays(1) : Moment.Epoch;

                column.DataPointBase.MomentStart = new QueryXml.Moment { IsOffset = false, Day = startDate.Day, Month = startDate.Month, Year = startDate.Year };
            }
        }
    }
}
