/*
 * Deletes one entity or a queryable set of them, and TEntity must be a class.
 */
using System.Linq;

namespace Dorlavex.Master.Entities
{
    public interface IDelete<TEntity> where TEntity : class
    {
        TEntity Delete(TEntity entity);
        IQueryable<TEntity> Delete(IQueryable<TEntity> entities);
    }
}
