/*
 * Builds a balance-sheet query for current-year earnings. Each column reads its profit and loss
 * stream from the day after the latest financial year end before the column end, up to that end.
 * Initialize adds a retained earnings level after the base setup, and headers are set as point in
 * time. AdjustColumns then rewrites each column's stream and start in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dorlavex.Database.Metadata;
using Dorlavex.FS.Handlers.FinancialYearBand;
using Dorlavex.FS.Models;
using Dorlavex.Query.Extensions;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.QueryProcessing.Finance.Handlers;
using Dorlavex.QueryModels;

using static Dorlavex.QueryModels.QueryXml;

using Moment = Dorlavex.QueryModels.QueryXml.Moment;
using MetadataMoment = Dorlavex.Database.Metadata.Moment;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public class BalanceSheetCurrentYearEarningsQueryGenerator : FinanceQueryGeneratorBase
    {
        public BalanceSheetCurrentYearEarningsQueryGenerator(IQueryContext context, IQueryRequest request, IQueryFlags flags, IDefinedPeriodRetriever definedPeriodRetriever) : base(context, request, flags, definedPeriodRetriever)
        {
        }

        protected override string VarianceStreamSelector(BudgetMapping budgetMapping)
        {
            return budgetMapping.BalanceSheetStream;
        }

        protected override void Initialize(QueryXml inputQuery)
        {
            base.Initialize(inputQuery);
            AddRetainedEarningsLevel();
        }

        protected override void AddColumnHeaders()
        {
            // Uses the same header command as the balance sheet generator, including IsPointInTime
            // set to true.
            SetFsDataColumnHeadersHandler.Handle(new SetFsDataColumnHeadersCommand
            {
                QueryXml = NewQuery,
                DatabaseMetadata = DatabaseMetadata,
                DatabaseID = OriginalQueryRequest.DatabaseID,
                DefinedPeriodRetriever = DefinedPeriodRetriever,
                DefinedPeriod = DefinedPeriod,
                UserNow = UserNow,
                IsPointInTime = true
            });
        }

        protected override void AdjustColumns()
        {
            // The early return is needed because Max below throws InvalidOperationException on an
            // empty sequence.
            if (!NewQuery.Columns.Any())
            {
                return;
            }

            // Uses profit and loss streams, unlike the balance sheet generators, and a missing
            // mapping name leaves stream null. ToDictionary throws on duplicate names, and Add
            // throws if a mapping already uses the actuals key.
            Dictionary<string, string> streams = BudgetMappings.ToDictionary(b => b.Name, b => b.ProfitAndLossStream);
            streams.Add("___ACTUALS___", "Profit and Loss");
            IEnumerable<FinancialYearBand> openPeriods = OriginalQueryRequest.FinancialStatementService.FinancialYearBandService.GetFinancialYearBandsByDatabaseID.Handle(new GetFinancialYearBandsByDatabaseIDQuery { DatabaseID = OriginalQueryRequest.DatabaseID });
            // The latest column end is the reference date for picking year ends from the
            // database's financial year bands. Every column must have a DataPointBase, or this
            // throws.
            DateTime columnReferenceDate = NewQuery.Columns.Max(c =>
            {
                Moment end = c.DataPointBase.MomentEnd;
                return new DateTime(end.Year, end.Month, end.Day);
            });
            List<DateTime> financialYearEnds = FinanceUtilities.GetFinancialYearEnds(openPeriods, columnReferenceDate);

            foreach (Column c in NewQuery.Columns)
            {
                streams.TryGetValue(c.BudgetMappingName, out string stream);

                DataPoint dataPoint = c.DataPointBase;
                // Sets the name on the existing Stream object, so DataPointBase.Stream must not be
                // null. Only the start changes below; the end stays as given.
                dataPoint.Stream.Name = stream;
                Moment end = dataPoint.MomentEnd;
                DateTime columnEnd = new DateTime(end.Year, end.Month, end.Day);
                // Each column starts the day after the last year end strictly before its end. For
                // example, year ends of 2022-06-30 and 2023-06-30 with a column ending 2023-09-30
                // give a start of 2023-07-01. If no year end precedes the column end, the start
                // is the epoch.
                DateTime dayAfterFinancialYearEndPriorToColumnEnd = financialYearEnds.Any(d => d < columnEnd) ? financialYearEnds.Where(d => d < columnEnd).Max().AddDays(1) : MetadataMoment.Epoch;
                dataPoint.MomentStart = new Moment
                {
                    IsOffset = false,
                    Day = dayAfterFinancialYearEndPriorToColumnEnd.Day,
                    Month = dayAfterFinancialYearEndPriorToColumnEnd.Month,
                    Year = dayAfterFinancialYearEndPriorToColumnEnd.Year
                };
            }
        }
    }
}
