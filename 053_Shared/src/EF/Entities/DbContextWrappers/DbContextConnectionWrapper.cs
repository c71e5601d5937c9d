/*
 * Exposes a Database's transactions through IDbContextTransactionWrapper, either wrapping the
 * active one or starting a new one.
 */
using System.Data.Entity;

namespace Shared.EF.Entities.DbContextWrappers
{
    public class DbContextConnectionWrapper : IDbContextConnectionWrapper
    {
        public DbContextConnectionWrapper(System.Data.Entity.Database database)
        {
            Database = database;
        }

        private System.Data.Entity.Database Database { get; }

        /// <summary>
        /// Yields null when no transaction is active, because the transaction wrapper rejects null;
        /// every read builds a new wrapper.
        /// </summary>
        public IDbContextTransactionWrapper CurrentTransaction => Database.CurrentTransaction != null ? new DbContextTransactionWrapper(Database.CurrentTransaction) : null;

        public IDbContextTransactionWrapper BeginTransaction()
        {
            return new DbContextTransactionWrapper(Database.BeginTransaction());
        }
    }
}
