/*
 * Hands out query factories for post-sync action logs and histories. The constructor builds one
 * factory per entity type. Each factory pairs an entity set from the sync entities with its
 * model-to-entity mapping provider. ForEntity then returns the matching instance by type for the
 * provider's whole lifetime.
 */
using Dorlavex.Master.PostSyncActions.Logs;
using Dorlavex.Master.PostSyncActions.PostSyncActionHistories;
using Dorlavex.Sync.Entities;
using Shared.ContextHelpers;
using System;

namespace Dorlavex.Master.PostSyncActions
{
    public class PostSyncActionEntityQueryFactoryProvider : IPostSyncActionEntityQueryFactoryProvider
    {
        private readonly IEntityQueryFactory<SyncScriptLog> _syncScriptLogEntityQueryFactory;
        private readonly IEntityQueryFactory<EFSyncScriptHistory> _syncScriptHistoryEntityQueryFactory;

        public PostSyncActionEntityQueryFactoryProvider(ISyncEntities syncEntities,
            IPostSyncActionLogsMapModelToEntitiesProvider postSyncActionLogsMapModelToEntitiesProvider,
            IPostSyncActionHistoriesMapModelToEntitiesProvider postSyncActionHistoriesMapModelToEntitiesProvider)
        {
            _syncScriptHistoryEntityQueryFactory = new EntityQueryFactory<EFSyncScriptHistory>(
                syncEntities.EFSyncScriptHistories, postSyncActionHistoriesMapModelToEntitiesProvider);
            _syncScriptLogEntityQueryFactory = new EntityQueryFactory<SyncScriptLog>(syncEntities.SyncScriptLogs,
                postSyncActionLogsMapModelToEntitiesProvider);
        }

        /// <summary>
        /// Dispatches on the exact type argument. SyncScriptLog and EFSyncScriptHistory get the
        /// prebuilt factories. Any other type, including subclasses of those two, reaches the
        /// NotSupportedException below.
        /// </summary>
        public IEntityQueryFactory<T> ForEntity<T>() where T : class
        {
            if (typeof(T) == typeof(SyncScriptLog))
            {
                return _syncScriptLogEntityQueryFactory as IEntityQueryFactory<T>;
            }

            if (typeof(T) == typeof(EFSyncScriptHistory))
            {
                return _syncScriptHistoryEntityQueryFactory as IEntityQueryFactory<T>;
            }

            throw new NotSupportedException($"Cannot supply {nameof(EntityQueryFactory<T>)} for type {typeof(T)}");
        }
    }
}
