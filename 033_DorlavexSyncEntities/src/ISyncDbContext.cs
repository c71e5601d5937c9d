/*
 * Database context contract that can also open a wrapped transaction.
 */
using Shared.EF.Context;
using Shared.EF.Entities.DbContextWrappers;

namespace Dorlavex.Sync.Entities
{
    public interface ISyncDbContext : IDbContext
    {
        IDbContextTransactionWrapper BeginTransaction();
    }
}
