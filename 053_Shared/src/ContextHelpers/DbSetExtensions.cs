/*
 * Extension methods that look up an entity by key with IDbSet.Find and turn a missing result into
 * either a NotFoundException or an empty Maybe.
 */
using System.Data.Entity;
using System.Linq;
using CSharpFunctionalExtensions;
using Shared.Exceptions;
using Shared.Extensions;

namespace Shared.ContextHelpers
{
    public static class DbSetExtensions
    {
        /// <summary>
        /// The exception names TModel rather than the entity type, and the key values are joined by
        /// a comma and a space, so keys 3 and 7 give "3, 7".
        /// </summary>
        public static TEntity FindOrThrowNotFound<TEntity, TModel>(this IDbSet<TEntity> dbSet, params object[] keyValues) where TEntity : class
        {
            var result = dbSet.Find(keyValues);
            if (result == null)
            {
                throw new NotFoundException(typeof(TModel), keyValues.Select((kv) => kv.ToString()).Join(", "));
            }

            return result;
        }

        public static TEntity FindOrThrowNotFound<TEntity>(this IDbSet<TEntity> dbSet, params object[] keyValues) where TEntity : class
        {
            var result = dbSet.Find(keyValues);
            if (result == null)
            {
                throw new NotFoundException(typeof(TEntity), keyValues.Select((kv) => kv.ToString()).Join(", "));
            }

            return result;
        }
        
        public static Maybe<TEntity> FindOrNone<TEntity>(this IDbSet<TEntity> dbSet, params object[] keyValues) where TEntity : class
        {
            var result = dbSet.Find(keyValues);
            if (result == null)
            {
                return Maybe<TEntity>.None;
            }

            // The found entity converts implicitly into a Maybe that holds it.
            return result;
        }
    }
}
