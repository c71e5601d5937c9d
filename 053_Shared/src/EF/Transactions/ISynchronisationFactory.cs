/*
 * Creates synchronisations for a named resource, either tied to a context's database or built from
 * a bound SQL connection factory.
 */
using System.Data.Entity;
using Shared.EF.Context;
using Shared.Sql.Connection;
using Shared.Transactions;

namespace Shared.EF.Transactions
{
    public interface ISynchronisationFactory
    {
        ISynchronisation Create(IDbContext dbContext, string resourceName);
        ISynchronisation CreateIndependent(IBoundSqlConnectionFactory boundSqlConnectionFactory, string resourceName);
    }
}
