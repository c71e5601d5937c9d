/*
 * Sets up a legacy profit-and-loss trial balance query over the Account dimension. Initialize runs
 * the base setup, then rebuilds the query through the builder, and after that calls
 * AddRetainedEarningsLevel. AdjustColumns reads the database's financial year bands and gets year
 * ends bounded by the latest column end. It then moves each column's start to the day after the
 * last year end strictly before that column's end, or to the epoch when there is none.
 */
using System;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.QueryModels;
using Dorlavex.FS.Handlers.FinancialYearBand;
using Dorlavex.FS.Models;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public class TrialBalanceLegacyPAndLQueryGenerator : FinanceQueryGeneratorBase
    {
        public TrialBalanceLegacyPAndLQueryGenerator(IQueryContext context, IQueryRequest request, IQueryFlags flags, IDefinedPeriodRetriever definedPeriodRetriever)
            : base(context, request, flags, definedPeriodRetriever) { }

        protected override string VarianceStreamSelector(BudgetMapping budgetMapping)
        {
            return "_NONE__SELECTED_";
        }

        protected override void Initialize(QueryXml inputQuery)
        {
            base.Initialize(inputQuery);
            GenerateQuery();
            // Runs after GenerateQuery, so it sees the rebuilt query with its levels already
            // cleared.
            AddRetainedEarningsLevel();
        }

        private void GenerateQuery()
        {
            // Sets the Profit and Loss stream on the Account dimension, shows totals, and sorts
            // ascending on the first column. It also turns off the last-period, previous,
            // prior-previous, stream and variance output.
            NewQuery = new QueryXmlBuilder(NewQuery)
                .WithStream("Profit and Loss")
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
            var yearBands = OriginalQueryRequest.FinancialStatementService.FinancialYearBandService.GetFinancialYearBandsByDatabaseID.Handle(
                new GetFinancialYearBandsByDatabaseIDQuery { DatabaseID = OriginalQueryRequest.DatabaseID });
            // The latest column end date is passed to GetFinancialYearEnds as the bound for the
            // year ends used below.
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

                // Example: year ends 30 Jun 2022 and 30 Jun 2023 with a column ending 31 Mar 2024
                // give a start of 1 Jul 2023. If no year end is strictly earlier than the column
                // end, the start is the epoch.
                var startDate = yearEnds.Any(d => d < columnEnd) ? yearEnds.Where(d => d < columnEnd).Max().AddDays(1) : Moment.Epoch;

                column.DataPointBase.MomentStart = new QueryXml.Moment
                {
                    IsOffset = false,
                    Day = startDate.Day,
                    Month = startDate.Month,
                    Year = startDate.Year
                };
            }
        }
    }
}
