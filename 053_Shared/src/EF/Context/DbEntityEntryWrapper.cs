/*
 * Wraps an Entity Framework DbEntityEntry behind IDbEntityEntryWrapper and exposes only Reload,
 * which refreshes the entity's values from the database.
 */
using System.Data.Entity.Infrastructure;

namespace Shared.EF.Context
{
    public class DbEntityEntryWrapper : IDbEntityEntryWrapper
    {
        public DbEntityEntryWrapper(DbEntityEntry entry)
        {
            Entry = entry;
        }

        private DbEntityEntry Entry { get; }

        public void Reload()
        {
            Entry.Reload();
        }
    }
}
