using Dorlavex.Sync.Entities;
using System.Collections.Generic;

namespace Dorlavex.Sync.Processing.PreProcess
{
    /// <summary>
    /// Implementation of this interface detects any databases that are building data for a given entity.
    /// </summary>
    public interface IDatabaseBuildingForEntityDetector<TEntity> where TEntity : IProcessableEntity
    {
        /// <summary>
        /// True when any database is building data for the entity.
        /// </summary>
        bool IsDatabaseBuildingForEntity(TEntity entity);
        IEnumerable<DatabaseInfo> GetDatabasesBuildingForEntity(TEntity entity);
    }
}
