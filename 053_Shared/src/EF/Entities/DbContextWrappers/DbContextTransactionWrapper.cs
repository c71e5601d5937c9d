/*
 * Adapts an Entity Framework DbContextTransaction to IDbContextTransactionWrapper, passing Commit,
 * Rollback and Dispose straight through to the wrapped transaction.
 */
using System;
using System.Data.Entity;

namespace Shared.EF.Entities.DbContextWrappers
{
    public class DbContextTransactionWrapper : IDbContextTransactionWrapper
    {
        public DbContextTransactionWrapper(System.Data.Entity.DbContextTransaction dbContextTransaction)
        {
            // A null transaction is rejected here, so every later call can use the property
            // without a null check.
            DbContextTransaction = dbContextTransaction ?? throw new ArgumentNullException(nameof(dbContextTransaction));
        }

        private System.Data.Entity.DbContextTransaction DbContextTransaction { get; }

        public void Commit()
        {
            DbContextTransaction.Commit();
        }

        public void Rollback()
        {
            DbContextTransaction.Rollback();
        }

        public void Dispose()
        {
            DbContextTransaction.Dispose();
        }
    }
}
