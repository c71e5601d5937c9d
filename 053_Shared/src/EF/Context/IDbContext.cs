/*
 * Abstracts the context operations used here: entity sets, saving, wrapped entries for reloading,
 * the Database, and transaction control.
 */
using System.Data.Entity;
using Shared.EF.Entities.DbContextWrappers;

namespace Shared.EF.Context
{
    public interface IDbContext
    {
        IDbContextConnectionWrapper DbContextConnectionWrapper { get; }
        int SaveChanges();
        DbSet<TEntity> Set<TEntity>() where TEntity : class;
        IDbEntityEntryWrapper WrappedEntry(object entity);

        Database Database { get; }
    }
}
