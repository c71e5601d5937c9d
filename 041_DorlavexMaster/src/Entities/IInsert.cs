/*
 * Inserts one entity or a queryable set of them, and TEntity must be a class.
 */
using System.Linq;

namespace Dorlavex.Master.Entities
{
    public interface IInsert<TEntity> where TEntity : class
    {
        TEntity Insert(TEntity entity);
        IQueryable<TEntity> Insert(IQueryable<TEntity> entities);
    }
}
