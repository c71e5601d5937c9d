/*
 * Shares one master database transaction among nested callers by counting references. Each Start
 * raises the count and begins a transaction only if none is current. Each Commit lowers the count
 * and commits only when it reaches zero. For example, Start, Start, Commit, Commit moves the count
 * 1, 2, 1, 0, and only the last call commits. Every Start must be paired with a Commit.
 */
using Dorlavex.Master.Entities;
using Shared.EF.Entities.DbContextWrappers;
using System;

namespace Dorlavex.Master.Connections
{
    internal class MasterDbContextTransactionManager : IMasterDbContextTransactionManager
    {
        private int MasterDbContextTransactionRefCount { get; set; }

        public MasterDbContextTransactionManager(IMasterEntities masterEntities)
        {
            MasterEntities = masterEntities;
        }

        private IMasterEntities MasterEntities { get; }

        public IDbContextTransactionWrapper StartMasterDbContextTransaction()
        {
            MasterDbContextTransactionRefCount++;

            if (MasterEntities.DbContextConnectionWrapper.CurrentTransaction == null)
            {
                MasterEntities.DbContextConnectionWrapper.BeginTransaction();
            }
            
            return MasterEntities.DbContextConnectionWrapper.CurrentTransaction;
        }

        public void CommitMasterDbContextTransaction()
        {
            // Clamped at zero, so an extra Commit cannot make the count negative.
            MasterDbContextTransactionRefCount = Math.Max(0, MasterDbContextTransactionRefCount - 1);

            if (MasterDbContextTransactionRefCount == 0 && MasterEntities.DbContextConnectionWrapper.CurrentTransaction!=null)
            {
                MasterEntities.DbContextConnectionWrapper.CurrentTransaction.Commit();
            }
            
        }
    }
}
