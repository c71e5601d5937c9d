/*
 * Summarises a project's posted rebate results, one row per calculation and rebate pair. Handle
 * loads non-deleted, posted calculation-master-header rows whose master header belongs to the
 * project. It then narrows them by the optional run-date window and search text, and groups them
 * by calculation and then by master header. Each group is folded into one summary with summed
 * amounts, and groups that produce no summary are dropped.
 */
using Shared.CQS;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Rebates.Handlers.GetPostedResultsForProject
{
    public class GetPostedResultsForProjectQuery : IQuery<IEnumerable<PostedResultSummaryForRule>>
    {
        public Nullable<DateTime> DateFrom { get; set; }

        public Nullable<DateTime> DateTo { get; set; }

        public string Search { get; set; }

        public int ProjectId { get; set; }
    }

    public class GetPostedResultsForProjectQueryHandler : IQueryHandler<GetPostedResultsForProjectQuery, IEnumerable<PostedResultSummaryForRule>>
    {

        public GetPostedResultsForProjectQueryHandler(DbSet<RBTCalculationMasterHeader> dbCalculationMasterHeaders)
        {
            DbCalculationMasterHeaders = dbCalculationMasterHeaders;
        }

        public DbSet<RBTCalculationMasterHeader> DbCalculationMasterHeaders { get; private set; }

        public IEnumerable<PostedResultSummaryForRule> Handle(GetPostedResultsForProjectQuery query)
        {
            // The variable is typed IEnumerable, so this is the last Where translated to SQL. The
            // date filters, search and grouping that follow run in memory over the loaded rows,
            // using the two eagerly included navigation properties.
            IEnumerable<RBTCalculationMasterHeader> calculationMasterHeaders = DbCalculationMasterHeaders.Include(cmh => cmh.RBTMasterHeader).Include(cmh => cmh.RBTCalculation)
                .Where(cmh => cmh.RBTMasterHeader.SetupID == query.ProjectId && cmh.DeletedDate == null && cmh.IsPosted == true);

            calculationMasterHeaders = AddDateFilters(query, calculationMasterHeaders);
            calculationMasterHeaders = AddSearchFilter(query, calculationMasterHeaders);

            // The nested grouping yields one group per distinct CalculationID and MasterHeaderID
            // pair, and the inner key is the master header ID.
            var postedResultSummaryForRules = from calculationMasterHeaderCalculationGroup in calculationMasterHeaders.GroupBy(cmh => cmh.CalculationID)
                                              from calculationMasterHeaderGroup in calculationMasterHeaderCalculationGroup.GroupBy(cmh => cmh.MasterHeaderID)
                                              select CreatePostedResultSummaryForRule(calculationMasterHeaderGroup);

            // ToList evaluates the summaries once, and nulls from CreatePostedResultSummaryForRule
            // are then filtered out.
            return postedResultSummaryForRules.ToList().Where(pts => pts != null);
        }

        private static PostedResultSummaryForRule CreatePostedResultSummaryForRule(IGrouping<int, RBTCalculationMasterHeader> calculationMasterHeaders)
        {
            // An empty group yields null, which Handle removes.
            if (!calculationMasterHeaders.Any())
            {
                return null;
            }

            // Code, description and dates come from the group's first row, since every row in a
            // group shares the same calculation and master header IDs.
            var firstCalculationMasterHeader = calculationMasterHeaders.First();
            var masterHeader = firstCalculationMasterHeader.RBTMasterHeader;
            var calculation = firstCalculationMasterHeader.RBTCalculation;

            var postedResultSummaryForRule = new PostedResultSummaryForRule()
            {
                Id = masterHeader.ID,
                CalculationDate = calculation.LastRunDate,
                CalculationDescription = calculation.Description,
                CalculationId = calculation.ID,
                FixedAmount = 0m,
                IsZeroRow = true,
                PercentageAmount = 0m,
                Rebate = masterHeader.Code,
                TotalAmount = 0m,
                TransactionAmount = 0m,
                TransactionQuantity = 0m,
                TransactionStartMonth = calculation.TransactionStartMonth,
                TransactionEndMonth = calculation.TransactionEndMonth
            };


            // UniqueId joins both group keys: calculation 12 and rebate 7 give "12:7".
            postedResultSummaryForRule.UniqueId = $"{calculation.ID}:{masterHeader.ID}";

            foreach (var calculationMasterHeader in calculationMasterHeaders)
            {
                // Amounts are summed over the group, so rows with TotalAmount 10 and 5 give 15.
                postedResultSummaryForRule.FixedAmount += calculationMasterHeader.FixedAmount;
                postedResultSummaryForRule.PercentageAmount += calculationMasterHeader.PercentageAmount;
                postedResultSummaryForRule.TotalAmount += calculationMasterHeader.TotalAmount;
                postedResultSummaryForRule.TransactionAmount += calculationMasterHeader.TransactionAmount;
                postedResultSummaryForRule.TransactionQuantity += calculationMasterHeader.TransactionQuantity;
                // IsZeroRow stays true only while every row's flag is true, and any row whose flag
                // is not true makes it false for good.
                postedResultSummaryForRule.IsZeroRow = calculationMasterHeader.IsZeroRow == true && postedResultSummaryForRule.IsZeroRow == true;
            }

            return postedResultSummaryForRule;
        }

        private static IEnumerable<RBTCalculationMasterHeader> AddDateFilters(GetPostedResultsForProjectQuery query, IEnumerable<RBTCalculationMasterHeader> calculationMasterHeaders)
        {
            // DateFrom is inclusive and DateTo exclusive, both compared with the calculation's
            // LastRunDate, and a missing bound leaves that side open.
            if (query.DateFrom.HasValue)
            {
                calculationMasterHeaders = calculationMasterHeaders.Where(calculationMasterHeader => calculationMasterHeader.RBTCalculation.LastRunDate >= query.DateFrom);
            }

            if (query.DateTo.HasValue)
            {
                calculationMasterHeaders = calculationMasterHeaders.Where(calculationMasterHeader => calculationMasterHeader.RBTCalculation.LastRunDate < query.DateTo);
            }

            return calculationMasterHeaders;
        }

        private static IEnumerable<RBTCalculationMasterHeader> AddSearchFilter(GetPostedResultsForProjectQuery query, IEnumerable<RBTCalculationMasterHeader> calculationMasterHeaders)
        {
            if (string.IsNullOrWhiteSpace(query.Search))
            {
                return calculationMasterHeaders;
            }

            // The match is a case-insensitive substring test on the rebate code or the calculation
            // description, and ToList materialises the rows before filtering.
            return calculationMasterHeaders.ToList().Where(cmh => cmh.RBTMasterHeader.Code.ToLowerInvariant().Contains(query.Search.ToLowerInvariant()) ||
                    cmh.RBTCalculation.Description.ToLowerInvariant().Contains(query.Search.ToLowerInvariant()));
        }
    }
}
