/*
 * Adds a query extension that returns an entity matching a predicate, or throws NotFoundException
 * with the entity type and the predicate's text.
 */
using Shared.Exceptions;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Shared.EF.Context.Helpers
{
    public static class QueryableExtensions
    {
        #region Query extensions

        public static TEntity SingleOrThrow<TEntity>(this IQueryable<TEntity> entities, Expression<Func<TEntity, bool>> predicate)
            where TEntity : class
        {
            // Because FirstOrDefault is used, several matches are not an error and the first one
            // returned by the query wins.
            var entity = entities.FirstOrDefault(predicate);

            if (entity == null)
                throw new NotFoundException(typeof(TEntity), predicate.ToString());

            return entity;
        }

        #endregion
    }
}
