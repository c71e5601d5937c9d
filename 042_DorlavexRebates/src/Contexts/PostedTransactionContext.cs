/*
 * Deletion works on rebate and calculation pairs. Both public delete methods turn their input into
 * pairs and pass each one to DeletePostedTransactions. That method clears each transaction's
 * details through the transaction helper, removes the posted rows with one save, and then hands
 * the calculation to the calculation context. GetByID reads a row by key and maps it using the
 * renamed properties below, plus values taken from the row's calculation.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;

namespace Dorlavex.Rebates.Contexts
{
    /// <summary>
    /// Maps RBTPostedTransaction entities to bracket summary models and deletes posted
    /// transactions with their details, removing a calculation once nothing posted is left in it.
    /// </summary>
    public class PostedTransactionContext : EntityContext<PostedResultSummaryForBracket, RBTPostedTransaction>
    {
        public PostedTransactionContext(RebatesContext rebates) : base(rebates)
        {
            // Keys are model property names, and entity-to-model copying uses the map reversed.
            // For example, the entity's PostedID fills the model's Id, and MasterID fills
            // RebateId.
            ModelToEntityPropertiesMap = new Dictionary<string, string>
            {
                { "Id", "PostedID" },
                { "CalculationId", "CalculationID" },
                { "RebateId", "MasterID" },
                { "TransactionStartMonth", "CumulativePeriodStart" },
                { "TransactionEndMonth", "CumulativePeriodEnd" },
                { "TransactionQuantity", "TransactionQTY" },
            };
        }

        /// <summary>
        /// Removes every posted transaction of a rebate, then each calculation they came from (with
        /// deleteOnlyIfNoPostedTransactions, only where no other rebate's posted rows remain).
        /// </summary>
        public void DeleteAllPostedTransactionsForRebate(int rebateID, bool deleteOnlyIfNoPostedTransactions)
        {
            // The IDs are materialised before any row is deleted, so the loop never walks a query
            // over rows it is removing. Distinct makes each calculation run once, even when the
            // rebate has several posted rows in it.
            var calculationIDs = Rebates.Entities.RBTPostedTransactions
                                        .Where(pt => pt.MasterID == rebateID)
                                        .Select(pt => pt.CalculationID)
                                        .Distinct()
                                        .ToList();

            foreach (var calculationID in calculationIDs)
            {
                DeletePostedTransactions(rebateID, calculationID, deleteOnlyIfNoPostedTransactions);
            }
        }

        /// <summary>
        /// Each pair is a rebate ID (key) and the calculation ID (value) whose posted transactions
        /// for that rebate are deleted.
        /// </summary>
        public void DeleteSelectedPostedTransactions(List<KeyValuePair<int, int>> rebateIDToCalculationIDPairs)
        {
            foreach (var pair in rebateIDToCalculationIDPairs)
            {
                // This always passes true, so every pair takes the conditional calculation delete.
                DeletePostedTransactions(pair.Key, pair.Value, true);
            }
        }

        public PostedResultSummaryForBracket GetByID(int postedTransactionID)
        {
            // This throws NotFoundException rather than returning null when the key is unknown.
            var entity = GetEntityByID(new object[] { postedTransactionID });
            return CreateModelFromEntity(entity);
        }

        internal override void MapEntityToModel(RBTPostedTransaction entity, PostedResultSummaryForBracket model)
        {
            base.MapEntityToModel(entity, model);

            model.Description = entity.RBTCalculation?.Description;
            model.CalculationDate = entity.RBTCalculation?.LastRunDate;
            // Fixed and percentage parts are summed, so 100 and 25 give 125. Description and
            // CalculationDate stay null when the row has no calculation.
            model.TotalAmount = entity.FixedAmount + entity.PercentageAmount;
        }

        private void DeletePostedTransactions(int rebateID, int calculationID, bool deleteOnlyIfNoPostedTransactions)
        {
            // The detail helper needs the rebate's setup ID next to each posted ID.
            var setupID = Rebates.Entities.RBTMasterHeaders.Find(rebateID).SetupID;
            var postedTransactions = Rebates.Entities.RBTPostedTransactions
                                            .Where(pt => pt.MasterID == rebateID && pt.CalculationID == calculationID)
                                            .ToList();

            if (postedTransactions.Any())
            {
                foreach (var postedTransaction in postedTransactions)
                {
                    // Details are removed before the posted rows they belong to.
                    Rebates.TransactionHelper.DeletePostedTransactionDetailsForRebate(setupID, postedTransaction.PostedID);
                }

                Rebates.Entities.RBTPostedTransactions.RemoveRange(postedTransactions);
                Rebates.Entities.SaveChanges();
            }

            // This runs even when no posted rows matched, so the calculation delete is still
            // attempted for every pair.
            Rebates.Calculation.Delete(calculationID, new List<int> { rebateID }, deleteOnlyIfNoPostedTransactions: deleteOnlyIfNoPostedTransactions);
        }
    }
}
