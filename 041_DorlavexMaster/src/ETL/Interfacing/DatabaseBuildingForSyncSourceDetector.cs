/*
 * Finds which databases depend on a sync source and reports those whose status is Building or
 * Rebuilding. It walks the provenance "where used" graph from the source's ID, keeps the Database
 * nodes, and loads each database through the repository. Both public methods share that lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.DataProvenance;
using Dorlavex.Master.Models;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.PreProcess;
using Dorlavex.Sync.Server;
using Shared.Models;

namespace Dorlavex.Master.ETL.Interfacing;

public class DatabaseBuildingForSyncSourceDetector : IDatabaseBuildingForEntityDetector<EFSource>
{
    public DatabaseBuildingForSyncSourceDetector(IProvenanceHelper provenanceHelper, IDatabaseRepository databaseRepository)
    {
        ProvenanceHelper = provenanceHelper;
        DatabaseRepository = databaseRepository;
    }

    private IProvenanceHelper ProvenanceHelper { get; }
    private IDataPool DataPool { get; }
    private IDatabaseRepository DatabaseRepository { get; }

    /// <summary>
    /// Any stops at the first building or rebuilding database, so later repository lookups are
    /// skipped. A source with no dependent databases gives false.
    /// </summary>
    public bool IsDatabaseBuildingForEntity(EFSource entity)
    {
        return GetDatabases(entity).Any(db => db.Status == DatabaseStatus.Building || db.Status == DatabaseStatus.Rebuilding);
    }

    /// <summary>
    /// The result is lazy: every enumeration runs the graph query and the repository lookups again.
    /// Materialise it if it is read more than once.
    /// </summary>
    public IEnumerable<DatabaseInfo> GetDatabasesBuildingForEntity(EFSource entity)
    {
        return GetDatabases(entity)
            .Where(db => db.Status == DatabaseStatus.Building || db.Status == DatabaseStatus.Rebuilding)
            .Select(db => new DatabaseInfo(db.ID, db.Name));
    }

    /// <summary>
    /// Node values carry the database ID. Each one is fetched with its own GetByID call, so the
    /// cost grows with the number of dependent databases.
    /// </summary>
    private IEnumerable<Models.Database> GetDatabases(EFSource entity)
    {
        return ProvenanceHelper
            .WhereUsed(DependencyRequestType.SyncSource, entity.ID, new DependencyGraphOptions())
            .Nodes.Where(dependency => dependency.Value.NodeType == DependencyNodeType.Database)
            .Select(databaseDependency => DatabaseRepository.GetByID(databaseDependency.Value.ID));
    }
}
