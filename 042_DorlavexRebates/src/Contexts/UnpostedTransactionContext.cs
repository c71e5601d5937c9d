/*
 * Loads and deletes unposted rebate transactions on top of the generic EntityContext, which pairs
 * the UnpostedResultSummaryForBracket model with the RBTUnpostedTransaction entity. Reads go
 * through the base class's entity lookup and mapping, then add the master header's Code as the
 * name and a bracket description. Deletion removes a rebate's unposted rows and their details,
 * saves, and then passes the calculation part to the calculation context.
 */
using Dorlavex.Rebates.Entities;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using Shared.Extensions;
using System.Linq;
using System.Collections.Generic;
using static Dorlavex.Constants.Rebates;
using Dorlavex.Rebates.Models;

namespace Dorlavex.Rebates.Contexts
{
    public class UnpostedTransactionContext : EntityContext<UnpostedResultSummaryForBracket, RBTUnpostedTransaction>
    {
        public UnpostedTransactionContext(RebatesContext rebates) : base(rebates)
        {
            // Lists only the model properties whose entity property has a different name. The left
            // side is the model name.
            ModelToEntityPropertiesMap = new Dictionary<string, string>
            {
                { "Id", "UnpostedID" },
                { "CalculationId", "CalculationID" },
                { "RebateId", "MasterID" },
                { "TransactionStartMonth", "CumulativePeriodStart" },
                { "TransactionEndMonth", "CumulativePeriodEnd" },
                { "TransactionQuantity", "TransactionQTY" },
            };
        }

        /// <summary>
        /// rebateID is a master header ID. The two flags are passed to Rebates.Calculation.Delete
        /// unchanged, except in the one case handled below.
        /// </summary>
        public void DeleteAllUnpostedTransactionsForRebate(int rebateID, int? calculationID = null, bool deleteOnlyIfNoUnpostedTransactions = false, bool deleteOnlyIfNoPostedTransactions = false)
        {
            var rebateIDs = new List<int>();
            var setupID = Rebates.Entities.RBTMasterHeaders.Find(rebateID).SetupID;

            var unpostedTransactions = Rebates.Entities.RBTUnpostedTransactions
                                              .Where(ut => ut.MasterID == rebateID);
            // unpostedTransactions is already filtered to this rebate, so the first test is true
            // exactly when the rebate has no unposted rows. Together with a missing
            // DateLastPosted, it marks a rebate that has never been posted and has nothing
            // pending.
            var isOnlyCalculationForRebate =
                !unpostedTransactions
                    .Select(ut => ut.MasterID)
                    .Contains(rebateID) &&
                !Rebates.Entities.RBTMasterHeaders.Find(rebateID).DateLastPosted.HasValue;

            rebateIDs.Add(rebateID);
            // When no calculationID is given, the rebate's calculation is looked up.
            calculationID = calculationID ?? Rebates.Calculation.GetByRebateID(rebateID).ID;
            var calculationMasterHeadersForCalc = Rebates.Entities.RBTCalculationMasterHeaders
                                                                .Count(cmh => cmh.CalculationID == calculationID);

            // For such a rebate whose calculation has exactly one master header row, the
            // no-unposted guard is dropped so the calculation delete goes ahead.
            if (isOnlyCalculationForRebate && calculationMasterHeadersForCalc == 1)
            {
                deleteOnlyIfNoUnpostedTransactions = false;
            }

            if (unpostedTransactions.Any())
            {
                // Detail rows are deleted for the first UnpostedID. Then all of the rebate's
                // unposted rows are removed and saved before the calculation delete runs.
                var unpostedID = unpostedTransactions.Select(ut => ut.UnpostedID).First();
                Rebates.TransactionHelper.DeleteUnpostedTransactionDetailsForRebate(setupID, unpostedID);
                Rebates.Entities.RBTUnpostedTransactions.RemoveRange(unpostedTransactions);
                Rebates.Entities.SaveChanges();
            }

            Rebates.Calculation.Delete(calculationID.Value, rebateIDs, deleteOnlyIfNoUnpostedTransactions, deleteOnlyIfNoPostedTransactions);
        }

        public UnpostedResultSummaryForBracket GetByID(int unpostedTransactionID)
        {
            var entity = GetEntityByID(new object[] { unpostedTransactionID });
            return CreateModelFromEntity(entity);
        }

        internal override void MapEntityToModel(RBTUnpostedTransaction entity, UnpostedResultSummaryForBracket model)
        {
            base.MapEntityToModel(entity, model);

            // Name
            var name = Rebates.Entities.RBTMasterHeaders.Find(entity.MasterID).Code;
            model.Name = name;

            // Bracket
            var bracket = Rebates.Entities.RBTBracketDetails.Find(entity.BracketDetailID);
            model.Bracket = SetBracketDisplay(entity, bracket);
        }

        /// <summary>
        /// Returns "" when no bracket row is found, even for retrospective rows. Retrospective rows
        /// show "Retrospective", or "Retrospective &amp; ProRata" when ProRata is set. ProRata is
        /// ignored for other rows, which use the bracket's formatted name.
        /// </summary>
        private static string SetBracketDisplay(RBTUnpostedTransaction entity, RBTBracketDetail bracket)
        {
            string bracketDisplay = "";
            if (bracket == null)
            {
                return bracketDisplay;
            }

            if (entity.Retrospective)
            {
                bracketDisplay = "Retrospective";
                if (entity.ProRata)
                {
                    bracketDisplay += " & ProRata";
                }
            }
            else
            {
                bracketDisplay = bracket.GetFormattedBracketName();
            }

            return bracketDisplay;
        }
    }
}
