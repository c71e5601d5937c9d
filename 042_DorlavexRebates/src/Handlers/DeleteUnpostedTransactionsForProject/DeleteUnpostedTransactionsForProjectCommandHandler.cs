/*
 * Command handler that clears the unposted results of one setup. Handle runs three steps in order.
 * It marks the unposted transactions of the setup's calculations for removal, stamps as deleted
 * the setup's calculation master headers that have no PostedDate, then stamps any calculation
 * whose master headers are all deleted. Nothing is saved here; the changes stay in the context
 * behind the DbSets until the caller saves it.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Master.Models;
using Dorlavex.Rebates.Entities;
using Shared.CQS;

namespace Dorlavex.Rebates.Handlers.DeleteUnpostedTransactionsForProject
{
    public class DeleteUnpostedTransactionsForProjectCommandHandler : ICommandHandler<int>
    {
        /// <summary>
        /// The user supplies the Username written into each DeletedBy.
        /// </summary>
        public DeleteUnpostedTransactionsForProjectCommandHandler(DbSet<RBTUnpostedTransaction> dbUnpostedTransactions, DbSet<RBTCalculationMasterHeader> dbCalculationMasterHeaders, DbSet<RBTCalculation> dbCalculations, User user)
        {
            DbUnpostedTransactions = dbUnpostedTransactions;
            DbCalculationMasterHeaders = dbCalculationMasterHeaders;
            DbCalculations = dbCalculations;
            User = user;
        }

        public DbSet<RBTCalculationMasterHeader> DbCalculationMasterHeaders { get; private set; }

        public DbSet<RBTCalculation> DbCalculations { get; private set; }

        public DbSet<RBTUnpostedTransaction> DbUnpostedTransactions { get; private set; }

        public User User { get; private set; }

        public void Handle(int setupId)
        {
            RemoveUnpostedTransactions(setupId);
            RemoveCalculationMasterHeaders(setupId);
            // Must run after RemoveCalculationMasterHeaders, because its test reads the stamps set
            // in that step.
            RemoveCalculations();
        }

        /// <summary>
        /// Scans every undeleted calculation, not only this setup's. A calculation with no master
        /// headers also passes, because All over an empty set is true, so it gets stamped too.
        /// </summary>
        private void RemoveCalculations()
        {
            // The header test runs in memory on the tracked entities, so the headers marked in
            // the previous step count as deleted even though they are not yet saved.
            foreach (var calculation in DbCalculations.Include(calc => calc.RBTCalculationMasterHeaders).Where(calc => calc.DeletedDate == null).ToList().Where(calc => calc.RBTCalculationMasterHeaders.All(cmh => cmh.DeletedDate != null)))
            {
                // UtcNow is read per row, so stamps within one run can differ slightly.
                calculation.DeletedDate = DateTime.UtcNow;
                calculation.DeletedBy = User.Username;
            }
        }

        private void RemoveCalculationMasterHeaders(int setupId)
        {
            // Rows with a PostedDate are left alone. The rows come back tracked, so setting the
            // stamps marks them as modified for the next save.
            foreach (var mh in DbCalculationMasterHeaders.Where(cmh => cmh.DeletedDate == null && cmh.RBTCalculation.SetupID == setupId && cmh.PostedDate == null))
            {
                mh.DeletedDate = DateTime.UtcNow;
                mh.DeletedBy = User.Username;
            }
        }

        private void RemoveUnpostedTransactions(int setupId)
        {
            // Unlike the stamps in the other steps, this is a real removal. ToList loads the rows
            // so RemoveRange can mark each one as deleted.
            var unpostedTransactions = DbUnpostedTransactions.Where(upt => upt.RBTCalculation.SetupID == setupId).ToList();
            DbUnpostedTransactions.RemoveRange(unpostedTransactions);
        }
    }
}
