/*
 * Answers GetUnpostedResultsForRuleQuery with one summary per bracket of unposted results for a
 * rule. Handle looks up the rule, steps up to its parent when it has one, and reads that rule's
 * bracket headers. When bracket headers exist and GenerateActualResults yields rows, those are
 * returned. Otherwise GenerateErrorResults supplies error-only rows from the latest calculation
 * that recorded errors, and this list may be empty.
 */
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Helpers;
using Dorlavex.Rebates.Models;
using Shared.CQS;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Rebates.Handlers.GetUnpostedResultsForRule
{
    public class GetUnpostedResultsForRuleQueryHandler : IQueryHandler<GetUnpostedResultsForRuleQuery, IEnumerable<UnpostedResultSummaryForBracket>>
    {
        public GetUnpostedResultsForRuleQueryHandler(DbSet<RBTUnpostedTransaction> dbUnpostedTransactions, DbSet<RBTMasterHeader> dbMasterHeaders, DbSet<RBTCalculationMasterHeader> dbCalculationMasterHeaders)
        {
            DbUnpostedTransactions = dbUnpostedTransactions;
            DbMasterHeaders = dbMasterHeaders;
            DbCalculationMasterHeaders = dbCalculationMasterHeaders;
        }

        private DbSet<RBTCalculationMasterHeader> DbCalculationMasterHeaders { get; set; }
        private DbSet<RBTMasterHeader> DbMasterHeaders { get; set; }
        private DbSet<RBTUnpostedTransaction> DbUnpostedTransactions { get; set; }

        public IEnumerable<UnpostedResultSummaryForBracket> Handle(GetUnpostedResultsForRuleQuery query)
        {
            var unpostedForRule = new List<UnpostedResultSummaryForBracket>();

            var masterHeader = DbMasterHeaders.Find(query.RuleId);

            // Bracket definitions come from the parent rule, while transactions are still matched
            // on query.RuleId itself.
            var outerMostMasterHeader = masterHeader?.Parent ?? masterHeader;

            var bracketHeaders = outerMostMasterHeader.GetBracketHeaders();

            if (bracketHeaders.Any())
            {
                unpostedForRule.AddRange(GenerateActualResults(query, bracketHeaders));

                if (unpostedForRule.Any())
                {
                    return unpostedForRule.Where(upts => upts != null);
                }
            }

            // Reached when there are no bracket headers or no transaction produced a result.
            unpostedForRule.AddRange(GenerateErrorResults(query));

            return unpostedForRule;
        }

        private IEnumerable<UnpostedResultSummaryForBracket> GenerateErrorResults(GetUnpostedResultsForRuleQuery query)
        {
            var results = new List<UnpostedResultSummaryForBracket>();
            var calculationMasterHeaders = DbCalculationMasterHeaders.Where(cmh => cmh.MasterHeaderID == query.RuleId && cmh.Error != null && cmh.DeletedDate == null);

            // This guard means Max only runs when at least one error row exists.
            if (!calculationMasterHeaders.Any()) return new List<UnpostedResultSummaryForBracket>();
            var maximumCalculationId = calculationMasterHeaders.Max(cmhMax => cmhMax.CalculationID);

            // Only the highest calculation id is reported, e.g. error rows for calculations 3, 5
            // and 5 give two rows from calculation 5, each with just its message and a zero total.
            foreach (var calculationMasterHeader in calculationMasterHeaders.Where(cmh => cmh.CalculationID == maximumCalculationId))
            {
                results.Add(new UnpostedResultSummaryForBracket
                {
                    Error = calculationMasterHeader.Error,
                    TotalAmount = 0
                });
            }

            return results;
        }

        private IEnumerable<UnpostedResultSummaryForBracket> GenerateActualResults(GetUnpostedResultsForRuleQuery query, IEnumerable<RBTBracketHeader> bracketHeaders)
        {
            var bracketResults = new List<UnpostedResultSummaryForBracket>();

            // Only the first bracket header is used, so transactions whose bracket detail belongs
            // to another header are skipped.
            var bracketHeader = bracketHeaders.First();

            foreach (var unpostedTransaction in DbUnpostedTransactions
                .Include(cmh => cmh.RBTCalculation)
                .Where(upt => upt.MasterID == query.RuleId && upt.RBTCalculation.DeletedDate == null))
            {
                var bracketDetail = bracketHeader.RBTBracketDetails.FirstOrDefault(bd => bd.ID == unpostedTransaction.BracketDetailID);

                if (bracketDetail == null) continue;

                // A header matches only when it has the same rule, the same calculation and the
                // same cumulative period, is not deleted, and is not posted; IsPosted null counts
                // as not posted.
                foreach (var calculationMasterHeader in DbCalculationMasterHeaders.Where(
                    cmh =>
                    cmh != null && cmh.MasterHeaderID == query.RuleId &&
                    cmh.CalculationID == unpostedTransaction.CalculationID &&
                    cmh.CumulativePeriodStart == unpostedTransaction.CumulativePeriodStart &&
                    cmh.CumulativePeriodEnd == unpostedTransaction.CumulativePeriodEnd &&
                    cmh.DeletedDate == null &&
                    cmh.IsPosted != true
                    ))
                {
                    bracketResults.Add(CreateUnpostedResultSummaryForBracket(unpostedTransaction, calculationMasterHeader, bracketHeader, bracketDetail));
                    // Takes only the first matching header, so each transaction yields at most one
                    // summary and a transaction with no match yields none.
                    break;
                }
            }

            return bracketResults;
        }

        /// <summary>
        /// Amounts come from the transaction and Error from the header. The period falls back to
        /// the calculation's start and end months when the cumulative period is null. TotalAmount
        /// is fixed plus percentage, e.g. 10 + 2.5 = 12.5.
        /// </summary>
        private static UnpostedResultSummaryForBracket CreateUnpostedResultSummaryForBracket(RBTUnpostedTransaction unpostedTransaction, RBTCalculationMasterHeader calculationMasterHeader, RBTBracketHeader bracketHeader, RBTBracketDetail bracketDetail)
        {
            return new UnpostedResultSummaryForBracket
            {
                Id = unpostedTransaction.UnpostedID,
                Bracket = RebatesHelper.GetBracketName(unpostedTransaction, bracketHeader, bracketDetail),
                Description = unpostedTransaction.RBTCalculation.Description,
                CalculationDate = unpostedTransaction.RBTCalculation.LastRunDate,
                TransactionStartMonth = unpostedTransaction.CumulativePeriodStart ?? unpostedTransaction.RBTCalculation.TransactionStartMonth,
                TransactionEndMonth = unpostedTransaction.CumulativePeriodEnd ?? unpostedTransaction.RBTCalculation.TransactionEndMonth,
                Error = calculationMasterHeader.Error,
                TransactionAmount = unpostedTransaction.TransactionAmount,
                TransactionQuantity = unpostedTransaction.TransactionQTY,
                PercentageAmount = unpostedTransaction.PercentageAmount,
                FixedAmount = unpostedTransaction.FixedAmount,
                TotalAmount = unpostedTransaction.FixedAmount + unpostedTransaction.PercentageAmount,
            };
        }
    }
}
