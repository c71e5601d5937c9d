/*
 * Builds one summary per rule for a project's unposted calculation results. Handle loads the live,
 * unposted calculation-to-rule links of the project's active rules. It then applies the optional
 * row filter and drops rows that fail the search or are orphaned. The remaining rows are grouped
 * by master header, and CreateUnpostedResultSummaryForRule folds each group into one summary. The
 * summaries come back newest calculation date first.
 */
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Handlers.GetUnpostedTransactionsForProject;
using Dorlavex.Rebates.Models;
using Shared.CQS;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Rebates.Handlers.GetUnpostedResultsForProject
{
    public class GetUnpostedResultsForProjectQuery : IQuery<IEnumerable<UnpostedResultSummaryForRule>>
    {
        public UnpostedTransactionQueryRowFilter? RowFilter { get; set; }
        public string Search { get; set; }
        public int ProjectId { get; set; }
    }

    public class GetUnpostedResultsForProjectQueryHandler : IQueryHandler<GetUnpostedResultsForProjectQuery, IEnumerable<UnpostedResultSummaryForRule>>
    {
        public GetUnpostedResultsForProjectQueryHandler(DbSet<RBTUnpostedTransaction> dbUnpostedTransactions, DbSet<RBTCalculationMasterHeader> dbCalculationMasterHeaders)
        {
            DbUnpostedTransactions = dbUnpostedTransactions;
            DbCalculationMasterHeaders = dbCalculationMasterHeaders;
        }

        private DbSet<RBTCalculationMasterHeader> DbCalculationMasterHeaders { get; set; }
        private DbSet<RBTUnpostedTransaction> DbUnpostedTransactions { get; set; }

        public IEnumerable<UnpostedResultSummaryForRule> Handle(GetUnpostedResultsForProjectQuery query)
        {
            // The master header and calculation are loaded eagerly because later in-memory steps
            // read Code, Description and run dates. The result is held as IEnumerable, so every
            // later Where binds to in-memory LINQ and only this filter runs in the database.
            IEnumerable<RBTCalculationMasterHeader> calculationMasterHeaders = DbCalculationMasterHeaders.Include(cmh => cmh.RBTMasterHeader)
                .Include(cmh => cmh.RBTCalculation)
                .Where(cmh => cmh != null && cmh.RBTMasterHeader.SetupID == query.ProjectId && cmh.DeletedDate == null && cmh.PostedDate == null && cmh.RBTMasterHeader.Active);

            // The row filter runs before grouping, so a group's sums only cover the rows it keeps.
            calculationMasterHeaders = AddRowFilter(query, calculationMasterHeaders);

            return calculationMasterHeaders
                .Where(cmh => MatchesSearch(query, cmh) && !CalculationIsOrphaned(cmh))
                .GroupBy(cmh => cmh.MasterHeaderID)
                .Select(calculationMasterHeaderGroup => CreateUnpostedResultSummaryForRule(query, calculationMasterHeaderGroup))
                .ToList()
                .Where(upts => upts != null)
                .OrderByDescending(upts => upts.CalculationDate);
        }

        /// <summary>
        /// Id, dates and description come from the group's first row, even when the group spans
        /// several calculations. Every amount starts at zero and is summed over all rows.
        /// </summary>
        private UnpostedResultSummaryForRule CreateUnpostedResultSummaryForRule(GetUnpostedResultsForProjectQuery query, IGrouping<int, RBTCalculationMasterHeader> calculationMasterHeaders)
        {
            var parent = calculationMasterHeaders.First().RBTMasterHeader;
            var headerDetails = calculationMasterHeaders.First().RBTCalculation;

            var upts = new UnpostedResultSummaryForRule
            {
                Id = parent.ID,
                CalculationDate = headerDetails.LastRunDate,
                CalculationDescription = headerDetails.Description,
                CalculationId = headerDetails.ID,
                Error = null,
                FixedAmount = 0,
                IsZeroRow = true,
                PercentageAmount = 0,
                Rebate = parent.Code,
                TotalAmount = 0,
                TransactionAmount = 0,
                TransactionQuantity = 0,
                TransactionStartMonth = headerDetails.TransactionStartMonth,
                TransactionEndMonth = headerDetails.TransactionEndMonth,
                UniqueId = headerDetails.ID + ":" + parent.ID,
            };

            var errors = new List<string>();

            foreach (var cmh in calculationMasterHeaders)
            {
                upts.FixedAmount += cmh.FixedAmount;
                upts.PercentageAmount += cmh.PercentageAmount;
                upts.TotalAmount += cmh.TotalAmount;
                upts.TransactionAmount += cmh.TransactionAmount;
                upts.TransactionQuantity += cmh.TransactionQuantity;
                // The flag stays true only while every row is true. A false or null on any row
                // makes it false for good, e.g. true then null gives false, never null.
                upts.IsZeroRow = cmh.IsZeroRow != null && (upts.IsZeroRow != null && cmh.IsZeroRow.Value && upts.IsZeroRow.Value);

                if (cmh.Error != null) errors.Add(cmh.Error);
            }

            // Error stays null when no row carried one; otherwise the messages are joined one per
            // line in row order.
            if (errors.Any()) upts.Error = string.Join("\n", errors);

            return upts;
        }

        /// <summary>
        /// Rows whose IsZeroRow is true are never orphaned. Others count as orphaned when no
        /// unposted transaction has a MasterID equal to their master header id, which is checked
        /// with one database query per row.
        /// </summary>
        private bool CalculationIsOrphaned(RBTCalculationMasterHeader calculationMasterHeader)
        {
            return calculationMasterHeader.IsZeroRow == true ? false : !DbUnpostedTransactions.Any(upt => upt.MasterID == calculationMasterHeader.MasterHeaderID);
        }

        private static IEnumerable<RBTCalculationMasterHeader> AddRowFilter(GetUnpostedResultsForProjectQuery query, IEnumerable<RBTCalculationMasterHeader> calculationMasterHeaders)
        {
            // A null filter, or any value not listed, leaves the rows unchanged.
            switch (query.RowFilter)
            {
                case UnpostedTransactionQueryRowFilter.Errors:
                    {
                        calculationMasterHeaders = calculationMasterHeaders.Where(cmh => cmh.Error != null && cmh.Error?.Trim() != string.Empty);
                        break;
                    }
                case UnpostedTransactionQueryRowFilter.NoResults:
                    {
                        // Keeps rows with no error text and a total of exactly zero.
                        calculationMasterHeaders = calculationMasterHeaders.Where(cmh => (cmh.Error == null || cmh.Error.Trim() == string.Empty) && cmh.TotalAmount == 0);
                        break;
                    }
                case UnpostedTransactionQueryRowFilter.ResultsOnly:
                    {
                        // Keeps rows with no error text whose IsZeroRow is explicitly false, so
                        // null rows are excluded.
                        calculationMasterHeaders = calculationMasterHeaders.Where(cmh => (cmh.Error == null || cmh.Error.Trim() == string.Empty) && cmh.IsZeroRow == false);
                        break;
                    }
            }

            return calculationMasterHeaders;
        }

        /// <summary>
        /// A blank search matches every row. Otherwise this is a case-insensitive substring match
        /// on the rule Code or the calculation Description, e.g. "reb" matches "REB-01".
        /// </summary>
        private static bool MatchesSearch(GetUnpostedResultsForProjectQuery query, RBTCalculationMasterHeader calculationMasterHeader)
        {
            return string.IsNullOrWhiteSpace(query.Search)
                || calculationMasterHeader.RBTMasterHeader.Code.ToLowerInvariant().Contains(query.Search.ToLowerInvariant())
                || calculationMasterHeader.RBTCalculation.Description.ToLowerInvariant().Contains(query.Search.ToLowerInvariant());
        }
    }
}
