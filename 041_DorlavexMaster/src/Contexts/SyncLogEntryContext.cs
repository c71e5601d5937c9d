/*
 * Stores and reads sync log entries in the sync entity store, converting between log-entry DTOs
 * and entities with the base class mappings. Create saves each entry at once, while CreateMany
 * adds all entries and saves once.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.EF.Context;

namespace Dorlavex.Master.Contexts;

public class SyncLogEntryContext : EntityContext<LogEntryDto, LogEntry>, ISyncLogEntryContext
{
    public SyncLogEntryContext(ISyncEntities syncEntities) : base(syncEntities)
    {
        SyncEntities = syncEntities;
    }

    private ISyncEntities SyncEntities { get; }

    public void Create(LogEntryDto model)
    {
        var entity = CreateEntityFromModel(model);
        SyncEntities.LogEntries.Add(entity);
        SyncEntities.SaveChanges();
    }

    public void CreateMany(IEnumerable<LogEntryDto> entryModels)
    {
        var entities = CreateEntitiesFromModels(entryModels);
        SyncEntities.LogEntries.AddRange(entities);
        SyncEntities.SaveChanges();
    }

    public IEnumerable<LogEntryDto> GetAllForSource(int sourceID)
    {
        // No ordering is applied, so entries come back in whatever order the store returns them.
        var entities = SyncEntities.LogEntries.Where(le => le.SourceID == sourceID);
        return CreateModelsFromEntities(entities);
    }
}
