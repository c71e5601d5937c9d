/*
 * Adds or removes entities, singly or by query, through an Entity Framework DbSet; changes stay
 * pending in its context until saved.
 */
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Master.Entities
{
    public record DbSetWriteProxy<TEntity>(DbSet<TEntity> DbSet) :
        IInsert<TEntity>,
        IDelete<TEntity> where TEntity : class
    {
        public TEntity Delete(TEntity entity) => DbSet.Remove(entity);

        public IQueryable<TEntity> Delete(IQueryable<TEntity> entities)
        {
            // RemoveRange enumerates the query; the returned queryable is unexecuted, so
            // enumerating it again reruns the query.
            DbSet.RemoveRange(entities);

            return entities;
        }

        public TEntity Insert(TEntity entity) => DbSet.Add(entity);

        public IQueryable<TEntity> Insert(IQueryable<TEntity> entities)
        {
            DbSet.AddRange(entities);

            return entities;
        }
    }
}
