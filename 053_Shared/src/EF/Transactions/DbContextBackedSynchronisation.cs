using System;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;

namespace Shared.EF.Transactions
{
    /// <summary>
    /// A <see cref="Shared.Transactions.Synchronisation"/> that is bound to the connection being used by a <see cref="DbContext"/> so that any read/writes
    /// will be blocked during this <see cref="Shared.Transactions.ISynchronisation"/>. To perform any EF read/writes inside this synchronisation the same <see cref="DbContext"/> will
    /// need to be passed into any repositories/stores being used.
    /// </summary>
    internal class DbContextBackedSynchronisation : Shared.Transactions.Synchronisation
    {
        public DbContextBackedSynchronisation(System.Data.Entity.Database database, string resourceName)
            : base(resourceName)
        {
            Database = database;
        }

        #region Accessors

        private System.Data.Entity.Database Database { get; }
        private System.Data.Entity.DbContextTransaction Transaction { get; set; }

        #endregion

        /// <summary>
        /// Committing also releases the app lock, since the lock is owned by this transaction.
        /// </summary>
        public override void Complete()
        {
            Transaction?.Commit();
        }

        /// <summary>
        /// Disposing without Complete rolls the transaction back, which frees the lock. Both
        /// methods do nothing if no transaction was begun.
        /// </summary>
        public override void Dispose()
        {
            Transaction?.Dispose();
        }

        protected override void BeginTransaction()
        {
            // One transaction per instance; beginning a second would lose the handle to the first.
            if (Transaction != null)
                throw new InvalidOperationException("A transaction is already in progress");

            Transaction = Database.BeginTransaction();
        }

        protected override void InvokeGetAppLock(SqlParameter resourceName, SqlParameter returnCode, SqlParameter timeout)
        {
            // LockOwner 'Transaction' ties the lock to the transaction from BeginTransaction, so
            // that must already be open. FirstOrDefault forces the deferred query to run.
            Database.SqlQuery<object>("exec @ReturnCode = sp_getapplock @Resource = @ResourceName, @LockMode = 'Exclusive', @LockOwner = 'Transaction', @LockTimeout = @Timeout", resourceName, returnCode, timeout).FirstOrDefault();
        }
    }
}
