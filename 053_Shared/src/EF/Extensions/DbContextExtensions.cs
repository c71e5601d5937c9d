/*
 * Adds a context helper that reloads an entity from the database through its wrapped entry and
 * does nothing for null.
 */
using Shared.EF.Context;

namespace Shared.EF.Extensions
{
    public static class DbContextExtensions
    {
        #region Methods

        public static void ReloadEntity<T>(this IDbContext dbContext, T entity)
            where T : class
        {
            if (entity != null)
                dbContext.WrappedEntry(entity).Reload();
        }

        #endregion
    }
}
