/*
 * Produces the ordered pipeline of steps run after a source sync. The order is: split view
 * generation, creation of missing views, view refresh, post-sync scripts, a second
 * create-and-refresh pass, custom period type updates and budget flag updates. The steps come from
 * an iterator, so each one is constructed only when the caller advances to it, and each new
 * enumeration builds a fresh set of step objects.
 */
using System.Collections.Generic;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Source.PostSyncActions;
using Dorlavex.Sync.Server;
using Dorlavex.Sync.Server.ItemData;
using Shared.EventBus;
using System;
using System.Data.Entity;

namespace Dorlavex.Sync.Processing.Source.Steps
{
    public class SourceStepFactory : IStepFactory
    {
        public SourceStepFactory(ISyncEntities syncEntities,
            IIsolatedReadUncommittedSyncSqlConnectionFactory isolatedReadUncommittedSyncSqlConnectionFactory,
            IIsolatedReadCommittedSyncSqlConnectionFactory isolatedReadCommittedSyncSqlConnectionFactory,
            ISyncCustomPeriodTypeAPI syncCustomPeriodTypeApi,
            ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository,
            IEventBus eventBus,
            ICoreDatabasePlaceholderResolver coreDatabasePlaceholderResolver, Lazy<IStagingActionRunner> stagingActionRunner)
        {
            SyncEntities = syncEntities;
            IsolatedReadUncommittedSyncSqlConnectionFactory = isolatedReadUncommittedSyncSqlConnectionFactory;
            IsolatedReadCommittedSyncSqlConnectionFactory = isolatedReadCommittedSyncSqlConnectionFactory;
            SyncCustomPeriodTypeApi = syncCustomPeriodTypeApi;
            SyncItemDatabaseObjectRepository = syncItemDatabaseObjectRepository;
            EventBus = eventBus;
            CoreDatabasePlaceholderResolver = coreDatabasePlaceholderResolver;
            StagingActionRunner = stagingActionRunner;
        }

        private ISyncEntities SyncEntities { get; }
        private IIsolatedReadUncommittedSyncSqlConnectionFactory IsolatedReadUncommittedSyncSqlConnectionFactory { get; }
        private IIsolatedReadCommittedSyncSqlConnectionFactory IsolatedReadCommittedSyncSqlConnectionFactory { get; }
        private ISyncCustomPeriodTypeAPI SyncCustomPeriodTypeApi { get; }
        private ISyncItemDatabaseObjectRepository SyncItemDatabaseObjectRepository { get; }
        private IEventBus EventBus { get; }
        private ICoreDatabasePlaceholderResolver CoreDatabasePlaceholderResolver { get; }
        private Lazy<IStagingActionRunner> StagingActionRunner { get; }

        /// <summary>
        /// Order matters here: UpdateSyncCustomPeriodTypesStep queries the sync tables and views of
        /// items, so it comes after both view passes and the post-sync scripts.
        /// </summary>
        public IEnumerable<IStep> CreateSteps(EFSource source, IDbSet<EFSource> sources)
        {
            yield return new GenerateSplitViewsStep(SyncEntities, SyncEntities.EFItems,
                IsolatedReadCommittedSyncSqlConnectionFactory, source, EventBus);

            // Kept in a local so the same instance can be yielded again after the post-sync
            // scripts.
            var createNonExistentViewsForAllSourcesStep = new CreateNonExistentViewsForAllSourcesStep(IsolatedReadUncommittedSyncSqlConnectionFactory, SyncItemDatabaseObjectRepository);
            yield return createNonExistentViewsForAllSourcesStep;

            // Also kept for reuse. The second yield returns this same object, so the HasRefreshed
            // flag set during the first pass is still set during the second.
            var refreshViewsForAllSourcesStep = new RefreshViewsForAllSourcesStep(IsolatedReadCommittedSyncSqlConnectionFactory,
                new SourceHashProvider(), source, SyncEntities.EFItems);

            yield return refreshViewsForAllSourcesStep;

            // StagingActionRunner is passed as the Lazy wrapper, not its Value, so the runner is
            // only created if the scripts step reads Value.
            yield return new ExecutePostSyncScriptsStep(IsolatedReadCommittedSyncSqlConnectionFactory, source,
                SyncEntities, SyncEntities.SyncScriptLogs, EventBus, CoreDatabasePlaceholderResolver, StagingActionRunner);

            // Post-sync scripts may create or change objects, so the view creation and refresh run
            // again. On the second pass the refresh step runs again if it refreshed on the first
            // pass, and is skipped only if the source hash was unchanged on both.
            yield return createNonExistentViewsForAllSourcesStep;
            yield return refreshViewsForAllSourcesStep;
            // Receives only the source ID and a DataPool over all items; the step itself selects
            // this source's items plus every view.
            yield return new UpdateSyncCustomPeriodTypesStep(SyncCustomPeriodTypeApi,
                IsolatedReadCommittedSyncSqlConnectionFactory, source.ID,
                new DataPool(SyncEntities.EFItems));
            // Last in the pipeline, after both view passes and the custom period update.
            yield return new UpdateLooksLikeBudgetFlagsStep(SyncItemDatabaseObjectRepository, source, SyncEntities);
        }
    }
}
