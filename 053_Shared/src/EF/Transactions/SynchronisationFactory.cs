using System.Data.Entity;
using Shared.EF.Context;
using Shared.Sql.Connection;
using Shared.Transactions;

namespace Shared.EF.Transactions
{
    public class SynchronisationFactory : ISynchronisationFactory
    {
        /// <summary>
        /// Creates and begins an <see cref="DbContextBackedSynchronisation"/> from a <see cref="IDbContext"/>.
        /// </summary>
        /// <param name="resourceName">The resource name to use for the exclusive synchronisation lock to be acquired.</param>
        /// <returns></returns>
        public ISynchronisation Create(IDbContext dbContext, string resourceName)
        {
            var synchronisationInternal = new DbContextBackedSynchronisation(dbContext.Database, resourceName);

            // Begin runs before returning, so callers receive a synchronisation that has already
            // started. Reads and writes inside it must use this same context.
            synchronisationInternal.Begin();

            return synchronisationInternal;
        }

        public ISynchronisation CreateIndependent(IBoundSqlConnectionFactory boundSqlConnectionFactory, string resourceName)
        {
            var synchronisation = new IndependentSynchronisation(boundSqlConnectionFactory, resourceName);

            // Also begun before returning, matching Create.
            synchronisation.Begin();

            return synchronisation;
        }
    }
}
