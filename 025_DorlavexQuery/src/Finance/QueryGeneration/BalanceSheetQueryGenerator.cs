/*
 * Builds a balance-sheet query whose columns are balances at their end dates. Headers are set as
 * point in time, and AdjustColumns moves every column's start back to the epoch while leaving its
 * end and stream alone.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Models;
using Dorlavex.Query.QueryProcessing.Finance.Handlers;
using Dorlavex.QueryModels;

using static Dorlavex.QueryModels.QueryXml;

using Moment = Dorlavex.QueryModels.QueryXml.Moment;
using MetadataMoment = Dorlavex.Database.Metadata.Moment;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public class BalanceSheetQueryGenerator : FinanceQueryGeneratorBase
    {
        public BalanceSheetQueryGenerator(IQueryContext context, IQueryRequest request, IQueryFlags flags, IDefinedPeriodRetriever definedPeriodRetriever) : base(context, request, flags, definedPeriodRetriever)
        {
        }

        protected override string VarianceStreamSelector(BudgetMapping budgetMapping)
        {
            return budgetMapping.BalanceSheetStream;
        }

        protected override void AddColumnHeaders()
        {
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

        /// <summary>
        /// For example, a column over 2023-07-01 to 2023-09-30 becomes epoch to 2023-09-30, so it
        /// covers everything up to the end date. Every column must have a DataPointBase.
        /// </summary>
        protected override void AdjustColumns()
        {
            foreach (Column c in NewQuery.Columns)
            {
                DataPoint dataPoint = c.DataPointBase;
                dataPoint.MomentStart = new Moment
                {
                    IsOffset = false,
                    Day = MetadataMoment.Epoch.Day,
                    Month = MetadataMoment.Epoch.Month,
                    Year = MetadataMoment.Epoch.Year
                };
            }
        }
    }
}
