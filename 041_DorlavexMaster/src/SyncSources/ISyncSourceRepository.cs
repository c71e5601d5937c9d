using CSharpFunctionalExtensions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.PostSyncActions;
using Shared.Validation;

namespace Dorlavex.Master.SyncSources
{
    /// <summary>
    /// Reads and saves sync sources and their items.
    /// </summary>
    public interface ISyncSourceRepository
    {
        Result<SyncSourceCollection> GetCollection();

        Maybe<SyncSourceForItemManagement> GetSourceByNameForItemManagement(SyncSourceName sourceName);

        UnitResult<string> Save(SyncSourceForItemManagement syncSourceForItemManagement);

        Result<SyncItem> GetItemById(SyncItemId id);

        /// <summary>
        /// Failures here come back as a message collection, unlike the other Save.
        /// </summary>
        Result<SyncSource, MessageCollection> Save(SyncSource parentSource);

        Result GenerateView(PostSyncAction action);

        Maybe<SyncSource> GetSourceById(SyncSourceId id);
    }
}
