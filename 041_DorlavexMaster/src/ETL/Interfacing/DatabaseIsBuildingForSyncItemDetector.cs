/*
 * Finds which databases depend on a sync item or sync view and reports those being built or
 * rebuilt. The entity's Type picks the provenance request kind. The graph's Database nodes are
 * then each loaded through the repository, and both public methods filter the same lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.DataProvenance;
using Dorlavex.Master.Models;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.PreProcess;
using Shared.Models;

namespace Dorlavex.Master.ETL.Interfacing;

public class DatabaseIsBuildingForSyncItemDetector : IDatabaseBuildingForEntityDetector<EFItem>
{
    public DatabaseIsBuildingForSyncItemDetector(IProvenanceHelper provenanceHelper, IDatabaseRepository databaseRepository)
    {
        ProvenanceHelper = provenanceHelper;
        DatabaseRepository = databaseRepository;
    }

    private IProvenanceHelper ProvenanceHelper { get; }
    private IDatabaseRepository DatabaseRepository { get; }

    /// <summary>
    /// Returns true as soon as one dependent database has status Building or Rebuilding. It returns
    /// false if none do or none exist.
    /// </summary>
    public bool IsDatabaseBuildingForEntity(EFItem entity)
    {
        return GetDatabases(entity).Any(db => db.Status == DatabaseStatus.Building || db.Status == DatabaseStatus.Rebuilding);
    }

    /// <summary>
    /// Deferred like the lookup it wraps, so each enumeration repeats the provenance query and the
    /// per-database fetches.
    /// </summary>
    public IEnumerable<DatabaseInfo> GetDatabasesBuildingForEntity(EFItem entity)
    {
        return GetDatabases(entity)
            .Where(db => db.Status == DatabaseStatus.Building || db.Status == DatabaseStatus.Rebuilding)
            .Select(db => new DatabaseInfo(db.ID, db.Name));
    }

    private IEnumerable<Models.Database> GetDatabases(EFItem entity)
    {
        // Only an exact, case-sensitive Type of "View" is queried as SyncView. Any other value,
        // including null, is treated as SyncItem.
        return ProvenanceHelper
            .WhereUsed(entity.Type == "View" ? DependencyRequestType.SyncView : DependencyRequestType.SyncItem, entity.ID, new DependencyGraphOptions())
            .Nodes.Where(dependency => dependency.Value.NodeType == DependencyNodeType.Database)
            .Select(databaseDependency => DatabaseRepository.GetByID(databaseDependency.Value.ID));
    }
}
