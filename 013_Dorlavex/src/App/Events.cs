/*
 * Builds one Shared EventBus and subscribes every application handler to it when constructed. The
 * handlers cover build, sync, split-view, user and error events. Notify simply forwards to that
 * bus. The NextGen ETL handlers receive factory lambdas instead of built services, so job
 * services, settings and Master repositories are created per database ID at the time an event is
 * handled. A build scheduler factory can be supplied by the caller; otherwise a default one is
 * assembled from concrete parts.
 */
using Amazon;
using Amazon.Runtime;
using Autofac;
using Autofac.Core;
using Hangfire;
using Dorlavex.App.Settings;
using Dorlavex.App_Start;
using Dorlavex.EventHandlers;
using Dorlavex.EventHandlers.BudgetPublished;
using Dorlavex.EventHandlers.DatabaseBuildEnded;
using Dorlavex.EventHandlers.DatabaseBuildStarted;
using Dorlavex.EventHandlers.DatabaseDelete;
using Dorlavex.EventHandlers.UserDetails;
using Dorlavex.Events;
using Dorlavex.Jobs.NextGenETL;
using Dorlavex.Master;
using Dorlavex.Master.AWS;
using Dorlavex.Master.AWS.Lambda;
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Events;
using Dorlavex.Models.Hangfire;
using Dorlavex.Models.Hangfire.Context;
using Dorlavex.Models.Hangfire.DatabaseBuild;
using Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling;
using Dorlavex.Sync.DataLoad.Events;
using Dorlavex.Sync.Processing.Events;
using Dorlavex.Sync.Server.Events;
using Shared;
using Shared.App;
using System;
using SyncEntities = Dorlavex.Sync.Entities;

namespace Dorlavex.App
{
    /// <summary>
    /// A global place to manage publish/subscribe events
    /// </summary>
    public class Events
    {
        /// <summary>
        /// A global place to manage publish/subscribe events
        /// </summary>
        public Events(
            AppContext appContext,
            IConnectionStringProvider connectionStringProvider,
            IBuildSchedulerFactory? buildSchedulerFactory = null,
            IGlobalBuildDelayProvider? globalBuildDelayProvider = null
        )
        {
            // Created once and shared by BuildJobService and the scheduler factory, so both use
            // the same Hangfire client. That client is built only when first needed.
            var lazyBackgroundJob = new Lazy<IBackgroundJobClient>(() => new BackgroundJobClient());
            // The default is built only when the caller passed no factory.
            // globalBuildDelayProvider is therefore ignored whenever buildSchedulerFactory is
            // supplied.
            buildSchedulerFactory ??= new BuildSchedulerFactory(
                   globalBuildDelayProvider ?? new GlobalBuildDelayProvider(),
                   new AppContextProvider(),
                   new BuildDeferralCalculator(),
                   new CancelBuildsHungInHangfire(new Hangfire.JobHelper()),
                   new ConnectionStringProviderFactory(),
                   new MasterExceptionLogger(),
                   x => x.Master.FeatureFlagRepository,
                   new BuildJobService(lazyBackgroundJob, WebPipelineAndHostedBackgroundServicesSharedContainer.GetLazyExplicitScopeFactoryFromRootScope()),
                    lazyBackgroundJob

            );

            // The bus must exist before any Subscribe call below. It reports handler errors
            // through the lazily created application error logger.
            EventBus = new Shared.EventBus.EventBus(appContext.LazyApplicationErrorLogger);

            EventBus.Subscribe<BuildFailureEvent>(new BuildFailureNotificationEventHandler(appContext));

            // DatabaseBuildEndedEvent also gets the NextGen build-ended handler inside
            // RegisterNextGenETLDatabaseEventHandlers, so it has two subscribers.
            EventBus.Subscribe<DatabaseBuildEndedEvent>(new PostBuildHealthCheckSendBuildEventHandler());

            RegisterNextGenETLDatabaseEventHandlers(appContext);

            EventBus.Subscribe<ErrorOccurredEvent>(new ErrorOccurredEventHandler(appContext.LazyApplicationErrorLogger));

            EventBus.Subscribe<SyncItemStatusChangedEvent>(new SyncItemStatusChangedEventSignalRHandler());

            // SyncSourceSyncEndedEvent has four subscribers. Only this first one receives the
            // build scheduler factory.
            EventBus.Subscribe<SyncSourceSyncEndedEvent>(new PostSyncScheduledTasksEventHandler(appContext, buildSchedulerFactory));
            EventBus.Subscribe<SyncSourceSyncEndedEvent>(new SyncFailureNotificationEventHandler(appContext));
            EventBus.Subscribe<SyncSourceSyncEndedEvent>(new SyncEndLoggingHandler(appContext));
            EventBus.Subscribe<SyncSourceSyncEndedEvent>(new SyncItemUpdatedEventHandler(appContext));

            EventBus.Subscribe<SyncItemFailedProcessingEvent>(new SyncItemFailedProcessingEventHandler(appContext, appContext.LazyApplicationErrorLogger));
            EventBus.Subscribe<SyncSnapshotUpdatedEvent>(new SyncSnapshotUpdatedEventHandler(appContext));
            EventBus.Subscribe<PostSyncScriptExecutedEvent>(new PostSyncScriptExecutedEventHandler(appContext));
            // The sync connection string is read once here, at construction, and bound into the
            // connection factory the handler keeps.
            EventBus.Subscribe<SplitViewBeforeDeleteEvent>(new SplitViewBeforeDeleteEventHandler(appContext, new BoundIsolatedReadCommittedSqlConnectionFactory(connectionStringProvider.SyncConnectionString, new IsolatedReadCommittedSqlConnectionFactory())));
            EventBus.Subscribe<SplitViewDeletedEvent>(new SplitViewDeleteEventHandler(appContext));

            EventBus.Subscribe<UserEmailChangedEvent>(new UserEmailChangedEventHandler());
            EventBus.Subscribe<UserPasswordChangedEvent>(new UserPasswordChangedEventHandler());
        }


        /// <summary>
        /// Gets the event bus for global events
        /// </summary>
        public Shared.EventBus.EventBus EventBus { get; }

        /// <summary>
        /// Notify all event handlers of a new event
        /// </summary>
        /// <param name="theEvent">The new event</param>
        public void Notify(Shared.EventBus.IEvent theEvent)
        {
            // Delivery to handlers is left entirely to the bus.
            EventBus.Notify(theEvent);
        }

        /// <summary>
        /// Static, so one Amazon client factory is shared by every Events instance and every Lambda
        /// facade factory created in the lambdas below.
        /// </summary>
        private static IAmazonClientFactory ClientFactory { get; } = new ClientFactory();

        private void RegisterNextGenETLDatabaseEventHandlers(AppContext appContext)
        {
            // Each call builds a fresh NextGenETLSettings for the given database ID, so settings
            // are not reused between events.
            INextGenETLSettings GetNextGetSettingsFunction(int databaseID) => new NextGenETLSettings(appContext, databaseID);

            // Reads appContext.Master at call time, not when the handlers are registered.
            INextGenDatabaseIntegrationService GetNextGenDatabaseIntegrationServiceFunction() => appContext.Master.NextGenDatabaseIntegrationService;

            // A new safety checker over the current Master repositories is built on every call.
            INextGenDesignerBuildSafetyChecker GetNextGenDesignerBuildSafetyCheckerFunction() => new NextGenDesignerBuildSafetyChecker(
                appContext.Master.CustomActions,
                appContext.Master.Sources,
                appContext.Master.SourceLogs,
                appContext.Master.SyncScripts,
                appContext.Master.DorlavexConnectContext);

            ILicenceSettingContext GetLicenceSettingContext() => appContext.Master.LicenceSettings;

            // The job-service lambdas run per database ID when an event arrives, creating a new
            // AWSLambdaFacadeFactory each time over the shared static ClientFactory.
            var buildStartedEventHandler = new NextGenETLDatabaseBuildStartedEventHandler(
                (databaseID) => new NextGenPostClassicBuildJobService(new AWSLambdaFacadeFactory(ClientFactory), appContext.Organisation, GetNextGetSettingsFunction(databaseID), appContext.Master.LogBuild),
                (databaseID) => new NextGenDesignerBuildJobService(new AWSLambdaFacadeFactory(ClientFactory), new DesignerBuildEnvelopeEncrypterProvider(ClientFactory), appContext.Organisation, GetNextGetSettingsFunction(databaseID)),
                GetNextGetSettingsFunction,
                GetNextGenDesignerBuildSafetyCheckerFunction
            );

            var buildEndedEventHandler = new NextGenETLDatabaseBuildEndedEventHandler(
                (databaseID) => new NextGenPostClassicBuildJobService(new AWSLambdaFacadeFactory(ClientFactory), appContext.Organisation, GetNextGetSettingsFunction(databaseID), appContext.Master.LogBuild),
                GetNextGetSettingsFunction,
                GetNextGenDatabaseIntegrationServiceFunction,
                GetNextGenDesignerBuildSafetyCheckerFunction,
                (databaseID) => new NextGenDesignerBuildJobService(new AWSLambdaFacadeFactory(ClientFactory), new DesignerBuildEnvelopeEncrypterProvider(ClientFactory), appContext.Organisation, GetNextGetSettingsFunction(databaseID)),
                GetLicenceSettingContext
            );

            // The budget handler gets plain lambdas over Master for the database name, usage
            // update, latest version number and NextGen permissions, each evaluated per database
            // ID.
            var budgetPublishedEventHandler = new NextGenBudgetPublishedEventHandler(
                (databaseID) => new NextGenPostClassicBuildJobService(new AWSLambdaFacadeFactory(ClientFactory), appContext.Organisation, GetNextGetSettingsFunction(databaseID), appContext.Master.LogBuild),
                (databaseID) => appContext.Master.DatabaseMetadataProvider.GetMetadata(databaseID).DatabaseName,
                (databaseID) => appContext.Master.Databases.UpdateUsage(databaseID),
                (databaseId) => appContext.Master.DatabaseRepository.GetEntityByID(databaseId).LatestVersion.Number,
                (databaseID) => appContext.Master.NextGenDatabaseIntegrationService.AddNextGenPermissionsToDatabase(databaseID)
            );

            // The delete handler uses the same per-database settings and licence-setting accessors
            // as the build handlers.
            var deleteDatabaseEventHandler = new NextGenDatabaseDeleteEventHandler(
                databaseID => new NextGenDeleteDatabaseJobService(new AWSLambdaFacadeFactory(ClientFactory), appContext.Organisation, GetNextGetSettingsFunction(databaseID)),
                GetNextGetSettingsFunction,
                GetLicenceSettingContext
            );

            // All four NextGen handlers are built first and subscribed together at the end.
            EventBus.Subscribe<DatabaseBuildEndedEvent>(buildEndedEventHandler);
            EventBus.Subscribe<DatabaseBuildStartedEvent>(buildStartedEventHandler);
            EventBus.Subscribe<DatabaseDeleteEvent>(deleteDatabaseEventHandler);
            EventBus.Subscribe<BudgetPublishedEvent>(budgetPublishedEventHandler);
        }
    }
}
