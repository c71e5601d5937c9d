/*
 * Declares how queries over an entity type are built: a base query over its DbSet, and paged
 * queries returned together with a total count, taking either a PageRequest or an explicit sort
 * column, direction, skip and take.
 */
using CSharpFunctionalExtensions;
using Shared.Helpers;
using Shared.Models;
using System.Linq;
using System.Linq.Expressions;

namespace Shared.ContextHelpers
{
    #region Types

    public interface IEntityQueryFactory<EntityType>
        where EntityType : class
    {
        IQueryable<EntityType> GetDBSetQuery();
        (IQueryable<EntityType> q, int totalCount) GetEntityPageQueryWithTotalCount(IQueryable<EntityType> queryToPaginate = null, PageRequest pageRequest = null);
        (IQueryable<EntityType> q, int totalCount) GetEntityPageQueryWithTotalCount(IQueryable<EntityType> queryToPaginate = null, string sortColumn = null, bool sortDescending = false, int skip = 0, int take = 0);
    }

    #endregion
}
