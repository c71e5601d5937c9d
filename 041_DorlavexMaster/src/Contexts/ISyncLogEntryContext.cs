/*
 * Sync log storage that maps LogEntryDto models to LogEntry entities. It creates entries singly or
 * in batches, lists them per source, adds entities, looks them up by key values, converts them to
 * models, and exposes a property-name map between model and entity.
 */
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.ContextHelpers;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface ISyncLogEntryContext
    {
        Dictionary<string, string> ModelToEntityPropertiesMap { get; }

        void Create(LogEntryDto model);

        void CreateMany(IEnumerable<LogEntryDto> entryModels);

        IEnumerable<LogEntryDto> GetAllForSource(int sourceID);

        void AddEntity(LogEntry entity);

        LogEntryDto CreateModelFromEntity(LogEntry entity);

        IEnumerable<LogEntryDto> CreateModelsFromEntities(IEnumerable<LogEntry> entities);

        /// <summary>
        /// params object[] keyValues lets the key parts be passed as separate arguments.
        /// </summary>
        LogEntry FindEntityByID(params object[] keyValues);

        LogEntry GetEntityByID(params object[] keyValues);
    }
}
