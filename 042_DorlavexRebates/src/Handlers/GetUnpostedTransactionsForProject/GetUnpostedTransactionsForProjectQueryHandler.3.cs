using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;
using Shared.CQS;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Rebates.Handlers.GetUnpostedTransactionsForProject
{
    /// <summary>
    /// Lists unposted calculation results for one setup, with the newest calculation first.
    /// </summary>
    public class GetUnpostedTransactionsForProjectQueryHandler : IQueryHandler<GetUnpostedTransactionsForProjectQuery, IEnumerable<UnpostedTransactionRuleSummary>>
    {
        public GetUnpostedTransactionsForProjectQueryHandler(DbSet<RBTUnpostedTransaction> dbUnpostedTransactions, DbSet<RBTCalculationMasterHeader> dbCalculationMasterHeaders)
        {
            DbUnpostedTransactions = dbUnpostedTransactions;
            DbCalculationMasterHeaders = dbCalculationMasterHeaders;
        }

        public DbSet<RBTCalculationMasterHeader> DbCalculationMasterHeaders { get; }
        public DbSet<RBTUnpostedTransaction> DbUnpostedTransactions { get; }

        public IEnumerable<UnpostedTransactionRuleSummary> Handle(GetUnpostedTransactionsForProjectQuery query)
        {
            var summaries = new List<UnpostedTransactionRuleSummary>();

            // The SetupID filter is translated to SQL. The remaining checks run in memory on each
            // loaded header.
            foreach (var calculationMasterHeader in DbCalculationMasterHeaders.Where(cmh => cmh.RBTMasterHeader.SetupID == query.SetupID))
            {
                // && short-circuits, so the orphan check queries the database only for headers
                // that already passed the in-memory checks.
                if (IsValidCalculationMasterHeader(query, calculationMasterHeader) && !CalculationIsOrphaned(calculationMasterHeader))
                {
                    summaries.Add(CreateUnpostedTransactionSummary(calculationMasterHeader));
                }
            }

            // Headers with no LastRunDate come last, because null sorts below every date.
            return summaries.OrderByDescending(upts => upts.CalculationDate);
        }

        /// <summary>
        /// A header is orphaned when it is not a zero row and no unposted transaction has its
        /// MasterHeaderID. Zero rows are kept without transactions. A null IsZeroRow counts as not
        /// a zero row.
        /// </summary>
        private bool CalculationIsOrphaned(RBTCalculationMasterHeader calculationMasterHeader)
        {
            if (!calculationMasterHeader.IsZeroRow.GetValueOrDefault())
            {
                return !DbUnpostedTransactions.Any(upt => upt.MasterID == calculationMasterHeader.MasterHeaderID);
            }

            return false;
        }

        private static UnpostedTransactionRuleSummary CreateUnpostedTransactionSummary(RBTCalculationMasterHeader calculationMasterHeader)
        {
            var upts = new UnpostedTransactionRuleSummary
            {
                ID = calculationMasterHeader.MasterHeaderID,
                CalculationDate = calculationMasterHeader.RBTCalculation.LastRunDate,
                CalculationDescription = calculationMasterHeader.RBTCalculation.Description,
                CalculationID = calculationMasterHeader.CalculationID,
                Error = calculationMasterHeader.Error,
                FixedAmount = calculationMasterHeader.FixedAmount,
                IsZeroRow = calculationMasterHeader.IsZeroRow,
                PercentageAmount = calculationMasterHeader.PercentageAmount,
                Rebate = calculationMasterHeader.RBTMasterHeader.Code,
                TotalAmount = calculationMasterHeader.TotalAmount,
                TransactionAmount = calculationMasterHeader.TransactionAmount,
                TransactionQuantity = calculationMasterHeader.TransactionQuantity,
                TransactionStartMonth = calculationMasterHeader.RBTCalculation.TransactionStartMonth,
                TransactionEndMonth = calculationMasterHeader.RBTCalculation.TransactionEndMonth
            };

            // CalculationID 12 and MasterHeaderID 345 give "12:345".
            upts.UniqueID = calculationMasterHeader.CalculationID + ":" + calculationMasterHeader.MasterHeaderID;

            return upts;
        }

        /// <summary>
        /// Drops deleted, posted and inactive-rebate headers before the row filter and search are
        /// applied.
        /// </summary>
        private static bool IsValidCalculationMasterHeader(GetUnpostedTransactionsForProjectQuery query, RBTCalculationMasterHeader calculationMasterHeader)
        {
            return calculationMasterHeader != null
                && !calculationMasterHeader.DeletedDate.HasValue
                && !calculationMasterHeader.PostedDate.HasValue
                && calculationMasterHeader.RBTMasterHeader.Active
                && MatchesRowFilter(query, calculationMasterHeader)
                && MatchesSearch(query, calculationMasterHeader);
        }

        private static bool MatchesRowFilter(GetUnpostedTransactionsForProjectQuery query, RBTCalculationMasterHeader calculationMasterHeader)
        {
            // An Error that is only whitespace counts as no error.
            var hasError = !string.IsNullOrWhiteSpace(calculationMasterHeader.Error);

            var calculationHasErrorMatch = query.RowFilter == UnpostedTransactionQueryRowFilter.Errors && hasError;

            // TotalAmount must be exactly zero. A null TotalAmount does not match.
            var calculationHasNoResultsMatch = query.RowFilter == UnpostedTransactionQueryRowFilter.NoResults && !hasError && calculationMasterHeader.TotalAmount == 0;

            // IsZeroRow must be explicitly false. A null IsZeroRow does not match.
            var calculationHasResultsMatch = query.RowFilter == UnpostedTransactionQueryRowFilter.ResultsOnly && !hasError && calculationMasterHeader.IsZeroRow == false;

            // Each flag already tests the filter value, so only the flag for the chosen filter can
            // be true.
            return !query.RowFilter.HasValue || calculationHasErrorMatch || calculationHasNoResultsMatch || calculationHasResultsMatch;
        }

        private static bool MatchesSearch(GetUnpostedTransactionsForProjectQuery query, RBTCalculationMasterHeader calculationMasterHeader)
        {
            // Contains runs in memory here, so the match is ordinal and case-sensitive.
            return string.IsNullOrWhiteSpace(query.Search)
                || calculationMasterHeader.RBTMasterHeader.Code.Contains(query.Search)
                || calculationMasterHeader.RBTCalculation.Description.Contains(query.Search);
        }
    }
}
