/*
 * Lists the posted transactions of one rebate rule as per-bracket summary rows. Handle selects the
 * rule's posted transactions whose calculation exists, is posted and is not deleted, and narrows
 * them by run date. It then resolves each transaction's bracket detail against the first bracket
 * header of the rule, or of its parent when it has one. Transactions with no matching detail
 * there, or whose calculation description fails the search, are left out, and each remaining
 * transaction becomes one row.
 */
using Shared.CQS;
using Dorlavex.Rebates.Helpers;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Rebates.Handlers.GetPostedResultsForRule
{
    public class GetPostedResultsForRuleQueryHandler : IQueryHandler<GetPostedResultsForRuleQuery, IEnumerable<PostedResultSummaryForBracket>>
    {
        public GetPostedResultsForRuleQueryHandler(DbSet<RBTPostedTransaction> dbPostedTransactions, DbSet<RBTMasterHeader> dbMasterHeaders)
        {
            DbPostedTransactions = dbPostedTransactions;
            DbMasterHeaders = dbMasterHeaders;
        }

        private DbSet<RBTMasterHeader> DbMasterHeaders { get; set; }

        private DbSet<RBTPostedTransaction> DbPostedTransactions { get; set; }

        public IEnumerable<PostedResultSummaryForBracket> Handle(GetPostedResultsForRuleQuery query)
        {
            List<PostedResultSummaryForBracket> results = new List<PostedResultSummaryForBracket>();
            // Typed as IEnumerable, so the date filters added later and the bracket matching run
            // in memory after this query executes.
            IEnumerable<RBTPostedTransaction> postedTransactions = DbPostedTransactions.Include(cmh => cmh.RBTCalculation)
                .Where(pt => pt.RBTCalculation != null
                    && pt.MasterID == query.RuleId
                    && pt.RBTCalculation.DeletedDate == null
                    && pt.RBTCalculation.IsPosted);

            postedTransactions = MatchesDateFilter(query, postedTransactions);

            // Find returns null for an unknown ID, so the rule must exist or the next line throws.
            var masterHeader = DbMasterHeaders.Find(query.RuleId);
            // A child rule reads its brackets from its parent, and with no bracket header the
            // result is an empty list.
            var bracketHeaders = (masterHeader.Parent ?? masterHeader).GetBracketHeaders();
            if (!bracketHeaders.Any())
            {
                return results;
            }

            // Only the first bracket header is used, so a transaction pointing at a detail of any
            // other header is skipped.
            var bracketHeader = bracketHeaders.First();

            results.AddRange(from postedTransaction in postedTransactions
                             let bracketDetail = bracketHeader.RBTBracketDetails
                            .FirstOrDefault(bd => bd.ID == postedTransaction.BracketDetailID)
                             where bracketDetail != null &&
                               MatchesSearch(query, postedTransaction.RBTCalculation)
                             select CreatePostedResultSummaryForBracket(postedTransaction, bracketHeader, bracketDetail));

            return results.Where(pts => pts != null);
        }

        /// <summary>
        /// Cumulative period bounds, when present, override the calculation's transaction months.
        /// TotalAmount is recomputed as fixed plus percentage, so 40 and 2.5 give 42.5.
        /// </summary>
        private static PostedResultSummaryForBracket CreatePostedResultSummaryForBracket(RBTPostedTransaction postedTransaction, RBTBracketHeader bracketHeader, RBTBracketDetail bracketDetail)
        {
            return new PostedResultSummaryForBracket()
            {
                Id = postedTransaction.PostedID,
                Bracket = RebatesHelper.GetBracketName(postedTransaction, bracketHeader, bracketDetail),
                Description = postedTransaction.RBTCalculation.Description,
                CalculationDate = postedTransaction.RBTCalculation.LastRunDate,
                TransactionStartMonth = postedTransaction.CumulativePeriodStart ?? postedTransaction.RBTCalculation.TransactionStartMonth,
                TransactionEndMonth = postedTransaction.CumulativePeriodEnd ?? postedTransaction.RBTCalculation.TransactionEndMonth,
                CalculationId = postedTransaction.CalculationID,
                RebateId = postedTransaction.MasterID,
                TransactionAmount = postedTransaction.TransactionAmount,
                TransactionQuantity = postedTransaction.TransactionQTY,
                PercentageAmount = postedTransaction.PercentageAmount,
                FixedAmount = postedTransaction.FixedAmount,
                TotalAmount = postedTransaction.FixedAmount + postedTransaction.PercentageAmount
            };
        }


        private static IEnumerable<RBTPostedTransaction> MatchesDateFilter(GetPostedResultsForRuleQuery query, IEnumerable<RBTPostedTransaction> postedTransactions)
        {
            // From is inclusive and To exclusive, both on the calculation's LastRunDate, and a
            // missing bound leaves that side open.
            if(query.DateFrom.HasValue)
            {
                postedTransactions = postedTransactions.Where(postedTransaction => postedTransaction.RBTCalculation.LastRunDate >= query.DateFrom);
            }

            if (query.DateTo.HasValue)
            {
                postedTransactions = postedTransactions.Where(postedTransaction => postedTransaction.RBTCalculation.LastRunDate < query.DateTo);
            }

            return postedTransactions;
        }

        private static bool MatchesSearch(GetPostedResultsForRuleQuery query, RBTCalculation calculation)
        {
            // A blank search matches every transaction. Otherwise the calculation description must
            // contain the search text, ignoring case.
            return string.IsNullOrWhiteSpace(query.Search) ||
                calculation.Description.ToLowerInvariant().Contains(query.Search.ToLowerInvariant());
        }
    }
}
