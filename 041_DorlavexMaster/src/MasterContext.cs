/*
 * Builds, for one organisation, the data-access contexts, repositories, authorisers and services
 * the master application uses, and holds them together. Nearly all of them are wired in the
 * constructor as Lazy factories, so a member is built only when a property first reads it. Because
 * factories reach each other through properties, their order in the constructor does not matter,
 * but a factory must not read back into a Lazy that is still being built; such dependencies are
 * passed as Lazy wrappers instead. Master, rebates and sync SQL connections and entity contexts
 * are opened on demand and released by Dispose, which skips anything never created or supplied by
 * the caller. The class also authenticates users against stored hashes or LDAP, keeps the current
 * user, runs explicit transactions on the raw connections, and offers static helpers that create
 * or update the master and sync databases.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using NLog;
using Dorlavex.Branding;
using static Dorlavex.Database.Constants;
using Dorlavex.Identity;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Contexts.Query;
using Dorlavex.Master.CustomActions;
using Dorlavex.Master.Entities;
using Dorlavex.Master.ETL.Interfacing;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Users;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Settings.TypedValues;
using Dorlavex.SharedModels;
using Dorlavex.SharedModels.CustomActions;
using Dorlavex.Sync.CrossRuntime.ColumnContract.Mapping;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Settings;
using Dorlavex.Sync.Processing.Source;
using Dorlavex.Sync.Server;
using Dorlavex.Sync.Server.Source;
using Dorlavex.Sync.Server.Source.SyncEnd;
using Dorlavex.Sync.Server.Source.SyncFail;
using Dorlavex.Sync.Server.Source.SyncStart;
using Shared.App.Session;
using Shared.CQS;
using Shared.DateTimeProvider;
using Shared.EventBus;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.GuidProvider;
using Shared.Helpers;
using Shared.Sql.Connection;
using Shared.Time;

namespace Dorlavex.Master;

/// <summary>
/// The context owns the connections and entity contexts it opens and releases them in Dispose. Most
/// members resolve through Lazy properties wired in the private constructor, so the first read of a
/// property pays for building it, and every later read on the same instance returns that same
/// object.
/// </summary>
public class MasterContext : IMasterContext, IDisposable, ILicencedEnvironment
{
    //---------------------------------------------------------------
    // For tests
    //---------------------------------------------------------------
    public static MasterContext CreateForTest() => new MasterContext();

    /// <summary>
    /// Leaves every Lazy property and Organisation unset, so any member that goes through one of
    /// them throws NullReferenceException, Dispose included. Only the property initialisers have
    /// values: both dispose flags are true and the handed-out connection list is empty.
    /// </summary>
    internal MasterContext()
    {
    }

    //---------------------------------------------------------------

    public MasterContext(
        IOrganisation organisation,
        IUsernameProvider usernameProvider = null,
        Func<string> tempFilesLocationProvider = null,
        Func<IMasterEntities, Action<Subdomain, BuildRequest, BuildRequestOptions, bool>> queueBuild = null,
        IEventBus eventBus = null)
        : this(
            organisation,
            usernameProvider,
            tempFilesLocationProvider,
            queueBuild,
            eventBus,
            null,
            null,
            null,
            null)
    {
    }

    /// <summary>
    /// A non-null masterEntities or syncEntities is used as is and is not disposed by this context.
    /// A non-null applicationUser replaces the authorisation requestor that would otherwise be
    /// built from the current user.
    /// </summary>
    public MasterContext(
        IMasterEntities masterEntities,
        ISyncEntities syncEntities,
        IOrganisation organisation,
        IAuthorisationRequestor applicationUser = null,
        IUsernameProvider usernameProvider = null,
        Func<string> tempFilesLocationProvider = null,
        Func<IMasterEntities, Action<Subdomain, BuildRequest, BuildRequestOptions, bool>> queueBuild = null,
        IEventBus eventBus = null,
        IBrandProvider brandProvider = null)
        : this(
            organisation,
            usernameProvider,
            tempFilesLocationProvider,
            queueBuild,
            eventBus,
            masterEntities,
            syncEntities,
            applicationUser,
            brandProvider)
    {
    }

    /// <summary>
    /// Both public constructors funnel into this one. It stores values and wires lazy factories.
    /// Apart from the build-queue call near the end, constructing a context opens no connection and
    /// builds no service.
    /// </summary>
    private MasterContext(
        IOrganisation organisation,
        IUsernameProvider usernameProvider,
        Func<string> tempFilesLocationProvider,
        Func<IMasterEntities, Action<Subdomain, BuildRequest, BuildRequestOptions, bool>> queueBuild,
        IEventBus eventBus,
        IMasterEntities masterEntities,
        ISyncEntities syncEntities,
        IAuthorisationRequestor applicationUser,
        IBrandProvider brandProvider)
    {
        Organisation = organisation;
        // A missing event bus or brand provider is replaced by a new default, so a context built
        // without one gets its own bus instance instead of sharing one with other contexts.
        EventBus = eventBus ?? new EventBus();
        BrandProvider = brandProvider ?? new ConstantBrandProvider();

        #region Connection Strings

        // The four connection strings are read from the organisation once, here; the obsolete
        // string properties and the connection caches and factories bound below use these stored
        // values.
        CRMConnectionString = organisation.CRMConnectionString;
        MasterConnectionString = organisation.MasterConnectionString;
        RebatesConnectionString = organisation.RebatesConnectionString;
        SyncConnectionString = organisation.SyncConnectionString;

        #endregion

        // Only a non-blank username logs a user in at construction. A null provider or a blank
        // name leaves Username null, which IsSuperuser treats as a superuser and the user provider
        // treats as anonymous.
        if (!string.IsNullOrWhiteSpace(usernameProvider?.Username))
            SetUser(usernameProvider.Username);

        // A supplied entity context is returned by a fixed fetcher and its dispose flag is
        // cleared, so Dispose leaves it alone. Otherwise the Create methods open a new context on
        // first use, and Dispose owns it.
        Func<IMasterEntities> masterEntitiesFetcher = null;
        if (masterEntities != null)
        {
            ShouldDisposeMasterEntities = false;
            masterEntitiesFetcher = () => masterEntities;
        }

        Func<ISyncEntities> syncEntitiesFetcher = null;
        if (syncEntities != null)
        {
            ShouldDisposeSyncEntities = false;
            syncEntitiesFetcher = () => syncEntities;
        }

        // Every Lazy below uses the default thread-safe mode. In that mode a factory that reaches
        // its own Lazy's Value, directly or through another factory, throws
        // InvalidOperationException. Dependencies that would close such a loop are therefore
        // handed over as Lazy objects.
        LazyMasterEntities = new Lazy<IMasterEntities>(masterEntitiesFetcher ?? CreateMasterEntities);
        LazyMasterSqlConnection = new Lazy<SqlConnection>(CreateMasterSqlConnection);
        LazyRebatesSqlConnection = new Lazy<SqlConnection>(CreateRebatesSqlConnection);
        LazySyncEntities = new Lazy<ISyncEntities>(syncEntitiesFetcher ?? CreateSyncEntities);
        LazySyncSqlConnection = new Lazy<SqlConnection>(CreateSyncSqlConnection);
        // The user provider is built once per context from whichever user entity exists at first
        // use. With no logged-in user it wraps an anonymous user, and later SetUser calls do not
        // rebuild it.
        LazyUserProvider = new Lazy<IUserProvider>(() =>
        {
            IAuthorisationUser user = UserEntity;
            return new ExplicitUserProvider(user ?? new AnonymousAuthorisationUser());
        });
        
        // A requestor passed to the constructor takes precedence. Otherwise the default requestor
        // combines the user provider with the licence-restricted profile settings, which read
        // licence settings through the master entities.
        LazyAuthorisationRequestor = new Lazy<IAuthorisationRequestor>(() => applicationUser ?? new AuthorisationRequestor(UserProvider, LicenceRestrictedProfileSettingProvider));
        LazyLicenceRestrictedProfileSettingProvider = new Lazy<Helpers.ProfileSettings.ILicenceRestrictedProfileSettingProvider>(() => new Helpers.ProfileSettings.LicenceRestrictedProfileSettingProvider(LicenceSettings));
        LazyAppGeneratedDataContext = new Lazy<IAppGeneratedDataContext>(() => new AppGeneratedDataContext(MasterEntities));
        // Audit logging uses the process-wide date/time provider and expression cache instances,
        // so only its entity context and requestor differ per context.
        LazyAuditLogger = new Lazy<IInternalLogAuditContext>(() => new LogAuditContext(MasterEntities, AuthorisationRequestor, StandardDateTimeProvider.INSTANCE, Caches.ExpressionCache.Instance));
        LazyCalendar = new Lazy<ICalendarContext>(() => new CalendarContext(MasterEntities));
        LazyCellCommentContext = new Lazy<ICellCommentContext>(() => new CellCommentContext(MasterEntities, AuthorisationRequestor));
        LazyComment = new Lazy<ICommentContext>(() => new CommentContext(MasterEntities));
        // The grouping contexts form a chain: grouping needs the dimension context, which needs
        // the mapping context, and all three check access through the same database authoriser.
        LazyGroupingContext = new Lazy<IGroupingContext>(() => new GroupingContext(DatabaseAuthoriser, GroupingDimensionContext, MasterEntities));
        LazyGroupingDimensionContext = new Lazy<IGroupingDimensionContext>(() => new GroupingDimensionContext(DatabaseAuthoriser, GroupingMappingContext, MasterEntities));
        LazyGroupingMappingContext = new Lazy<IGroupingMappingContext>(() => new GroupingMappingContext(DatabaseAuthoriser, MasterEntities));
        // The query planner and the SQL lineage helper both run on the sync database's
        // read-committed connection factory; the planner also gets the core database names
        // resolved for this organisation.
        LazyQueryPlanner = new Lazy<Helpers.QueryPlan.IQueryPlanner>(() => new Helpers.QueryPlan.EstimatedQueryPlanner(SyncReadCommittedConnectionFactory, CoreDatabaseNames));
        // Provenance pulls in the database repository, versions, interim items and sources, and
        // sync scripts, so building it also builds the sync script context, which needs sync
        // configured.
        LazyProvenanceHelper = new Lazy<DataProvenance.IProvenanceHelper>(() => new DataProvenance.ProvenanceHelper(DatabaseRepository, Version, InterimItemRepository, InterimSourceRepository, SyncScripts, SqlLineageHelper));
        LazySqlLineageHelper = new Lazy<DataProvenance.ISqlLineageHelper>(() => new DataProvenance.SqlServerLineageHelper(SyncReadCommittedConnectionFactory));
        LazyCustomPeriodTypeContext = new Lazy<Contexts.Interfaces.ICustomPeriodTypeContext>(() => new CustomPeriodTypeContext(MasterEntities));
        LazyCustomView = new Lazy<ICustomViewContext>(() => new CustomViewContext(MasterEntities));
        // The folder factory reads the favourites and dashboards Values immediately, so creating
        // folders also creates both of those contexts and everything they depend on.
        LazyFolders = new Lazy<IInternalFolderContext>(() => new Contexts.FolderContext(MasterEntities, AuthorisationRequestor, LazyFavourites.Value, LazyDashboards.Value, UnauthenticatedUsers));
        // The cloner, organisation provider and user-dashboard context are created inside the
        // factory, which runs once per context. Every other argument is a shared instance from
        // this context's other lazies.
        LazyDashboards = new Lazy<IInternalDashboardContext>(() => new DashboardContext(
            MasterEntities,
            SystemSettingsRepository,
            AuditLogger,
            BookmarkContext,
            MasterDbContextTransactionManager,
            AuthorisationRequestor,
            UnauthenticatedUsers,
            LogErrorLogger,
            MasterConnectionCache,
            StandardDateTimeProvider.INSTANCE,
            new Contexts.DashboardHelper.DashboardCloner(),
            new ExplicitOrganisationProvider(Organisation),
            new UserDashboardContext(MasterEntities)));
        // The widget context and its query XML helper are built only for this repository.
        // Dashboards, users and databases are the context-wide instances.
        LazyDashboardRepository = new Lazy<IDashboardRepository>(() => new Repositories.DashboardRepository(InternalDashboards, Users, DatabaseRepository, new WidgetContext(MasterEntities, new QueryXmlHelpers())));
        // Cloud organisations default new summaries to indexes and the rest to tables. The
        // validator reads sync items through the read-uncommitted factory and custom periods
        // through the master connection cache.
        LazyProjectValidator = new Lazy<Helpers.DatabaseBuild.IProjectValidator>(() => new Helpers.ProjectValidator(new Helpers.DatabaseBuild.Repositories.SyncItemRepository(SyncConnectionCache, SyncReadUncommittedConnectionFactory), new Helpers.DatabaseBuild.Repositories.CustomPeriodRepository(MasterConnectionCache), Calendar, SyncSourceRepository)
        {
            DefaultIndexingType = Organisation.IsCloud ? SummaryType.Index : SummaryType.Table
        });
        LazyDatabaseBuildFlagManager = new Lazy<IDatabaseBuildFlagManager>(() => new Contexts.Database.DatabaseBuildFlagManager(MasterEntities, FeatureFlagRepository));
        LazyDatabaseSuspensionHelper = new Lazy<IDatabaseSuspensionHelper>(() => new Contexts.Database.DatabaseSuspensionHelper(SystemSettingsRepository, new Shared.Time.SystemClock()));
        LazyDesignerChangeLogsContext = new Lazy<IDesignerChangeLogsContext>(() => new DesignerChangeLogsContext(Version, new Contexts.Histories.SyncViewHistoryContext(SyncEntities, AuthorisationRequestor, StandardDateTimeProvider.INSTANCE), Sources, ProvenanceHelper, Items, DatabaseRepository, MasterEntities.EFLogBuilds, Users));
        LazyIntervalUsageStatistics = new Lazy<IIntervalUsageStatistics>(() => new IntervalUsageStatistics(MasterEntities));
        LazyDatabaseStore = new Lazy<IDatabaseStore>(() => new Contexts.Database.DatabaseStore(MasterEntities, LazyDatabaseSettings.Value, new Contexts.Validators.DatabaseValidator(MasterEntities), new ExplicitOrganisationProvider(Organisation), SystemSettingsRepository, BrandProvider, new GuidProvider()));
        // Sources is passed as a Lazy because the source context's own factory reads
        // DatabaseRepository. Resolving Sources here would re-enter this Lazy while it is still
        // being built, and the call would throw.
        LazyDatabaseRepository = new Lazy<IDatabaseRepository>(() => new Contexts.Database.DatabaseRepository(MasterEntities, SyncEntities, MasterConnectionCache, DatabaseAuthoriser, DatabaseModelEnricher, Version, DatabaseSettings, AuthorisationRequestor, BookmarkContext, LogErrorLogger, AuditLogger, new Lazy<ISourceContext>(() => Sources), EventBus));

        // The connection factory is shared by the database context, the last-update checker and
        // the next-generation integration service. The clock is shared only within the database
        // context's object graph.
        var dbConnectionFactory = new AnyDbConnectionFactory(new ExplicitOrganisationProvider(Organisation), new WrappedSqlConnectionFactory());
        var systemClock = new SystemClock();

        // Building the database context resolves a large graph at once, including SyncEntities for
        // the upload-session checks. The first read of Databases therefore opens the sync entity
        // context, which throws for a blank sync string unless sync entities were supplied.
        LazyDatabases = new Lazy<DatabaseContext>(() => 
            new DatabaseContext(
                this,
                MasterEntities,
                SyncEntities,
                DatabaseBuildFlagManager,
                FeatureFlagRepository,
                LazyDatabaseSettings.Value,
                DatabaseAuthoriser,
                LicenceSettings,
                SystemSettingsRepository,
                Version,
                LogBuild,
                SyncReadCommittedConnectionFactory,
                MasterConnectionFactory,
                MasterConnectionCache,
                dbConnectionFactory,
                Organisation,
                new GuidProvider(),
                new Contexts.Database.DatabasePreBuildHelper(
                    LogBuild, 
                    MasterConnectionCache, 
                    LicenceSettings,
                    ProvenanceHelper,
                    DataPool,
                    new ETLSyncProcessingStrategySetting(BaseSettings),
                    FeatureFlagRepository,
                    DatabaseLastUpdateChecker,
                    new PreBuildStatusProviderFactory(
                        new Sync.Processing.PreProcess.ProcessingTaskInProgressDetector(
                            SyncEntities.UploadSessions
                        ),
                        LazyLogBuild.Value,
                        SyncEntities.UploadSessions
                   )
               ), 
                new Contexts.Validators.DatabaseValidator(MasterEntities),
                ProjectValidator,
                systemClock,
                DatabaseSuspensionHelper,
                LogErrorLogger,
                IntervalUsageStatistics,
                new Shared.EF.Transactions.SynchronisationFactory(),
                BrandProvider,
                DatabaseRepository,
                ProvenanceHelper,
                DatabaseModelEnricher,
                new Contexts.Database.DatabaseProjectService(
                    DatabaseRepository,
                    MasterEntities
                ),
                new Dorlavex.Master.Helpers.DatabaseBuild.GeneratedItemsHydratorStatisticsDecorator(
                    new Dorlavex.Master.Helpers.DatabaseBuild.GeneratedItemsHydrator(
                        new Dorlavex.Master.Helpers.CustomAction.SyncAPI(this),
                        new Sync.DataLoad.DataLoadService(
                            LazySyncConnectionCache.Value,
                            EventBus,
                            new Sync.DataLoad.Item.SnapshotPeriodCalculator(
                                CustomPeriodTypeProvider
                            )
                        ),
                        new Dorlavex.Master.AppGeneratedDataProvider.AppGeneratedDataProvider(
                            new Contexts.AppGeneratedDataContext(MasterEntities),
                            new Groupings.AppGeneratedDataProvider(GroupingContext, DatabaseMetadataProvider))
                        ,
                        SyncReadCommittedConnectionFactory,
                        SyncEntities,
                        SystemSettingsRepository.DataCompressionType_SyncDBItemTables,
                        new SyncDataTypedColumnsProvider(),
                        new Sync.DataLoad.DataLoadSessionFactory(SyncEntities, SyncEntities.Columns, systemClock)
                    )
                ),
                new FS.RetainedEarningsMappingService(FSEntities)
            )
        );
        // The checker reads items through ItemRepository, whose factory throws when sync is not
        // configured, so the last-update checker needs a sync connection string as well.
        LazyDatabaseLastUpdateChecker = new Lazy<Helpers.DatabaseBuild.IDatabaseLastUpdateChecker>(() => new Helpers.DatabaseBuild.DatabaseLastUpdateChecker(
            dbConnectionFactory,
            ItemRepository,
            LogErrorLogger,
            LogBuild,
            Organisation
        ));
        LazySolutionsRepository = new Lazy<Contexts.Solutions.ISolutionsRepository>(() => new Contexts.Solutions.SolutionsRepository(MasterEntities.EFSolutionSources));
        LazyObservableUserRepository = new Lazy<Abstractions.User.IObservableUserRepository>(() => new Contexts.Users.ObservableUserRepository(UnauthenticatedUsers, AuthorisationRequestor));
        LazyInterimItemRepository = new Lazy<Sync.Server.Services.IInterimItemRepository>(() => new Sync.Server.Services.InterimItemRepository(SyncEntities));
        LazyInterimSourceRepository = new Lazy<Sync.Server.Services.IInterimSourceRepository>(() => new Sync.Server.Services.InterimSourceRepository(SyncEntities, ObservableUserRepository));
        // A separate sync API instance used by the budget service. Dispose disposes it first,
        // before the connection groups, if it was ever created.
        LazyAdhocSyncApiForBudgetPublication = new Lazy<ISyncAPI>(() => new Helpers.CustomAction.SyncAPI(this, true, true));
        // Both inner authorisers receive the Lazy requestor, not its value. Building the database
        // authoriser therefore does not itself build the requestor or look up the user.
        LazyDatabaseAuthoriser = new Lazy<Authorisers.Databases.IDatabaseAuthoriser>(() => new Authorisers.Databases.DatabaseAuthoriser(
            new Authorisers.Databases.SingleDatabaseAuthoriser(
                LazyAuthorisationRequestor,
                MasterEntities
            ),
            new Authorisers.Databases.AllDatabasesAuthoriser(
                LazyAuthorisationRequestor
            )
        ));
        LazyDefinedPeriods = new Lazy<IInternalDefinedPeriodContext>(() => new DefinedPeriodContext(MasterEntities, AuthorisationRequestor));
        // One remove-share handler is created and given to both the delete-favourite handler and
        // the favourite context, so both paths use the same instance.
        LazyFavourites = new Lazy<IInternalFavouriteContext>(() => {
            var removeShareCommandHandler = new Dorlavex.Master.Handlers.RemoveShare.RemoveShareCommandHandler(MasterEntities, BookmarkContext, AuthorisationRequestor);
             return new FavouriteContext(
                MasterEntities,
                new Authorisers.FavouriteAuthoriser(AuthorisationRequestor, UserFolder,SystemSettingsRepository),
                new QueryXmlHelpers(),
                AuditLogger,
                BookmarkContext,
                MasterDbContextTransactionManager,
                UnauthenticatedUsers,
                StandardDateTimeProvider.INSTANCE,
                AuthorisationRequestor,
                LogErrorLogger,
                MasterConnectionCache,
                new Dorlavex.Master.Handlers.DeleteFavourite.DeleteFavouriteCommandHandler(MasterEntities, AuthorisationRequestor, BookmarkContext, AuditLogger, removeShareCommandHandler), 
                removeShareCommandHandler,
                new UserFavouriteContext(MasterEntities)
            );
        });
        // The custom action code repository is produced by a factory from the organisation, the S3
        // client factory, asset settings and feature flags. That Create call runs when this Lazy
        // is first read, not at construction.
        LazyCustomActionDatabases = new Lazy<CustomActionDatabaseContext>(() => new CustomActionDatabaseContext(this, AuthorisationRequestor, DatabaseMetadataProvider));
        LazyCustomActions = new Lazy<CustomActionContext>(() => new CustomActionContext(
            this,
            MasterEntities,
            AuthorisationRequestor,
            AuditLogger,
            DatabaseBuildFlagManager,
            SystemSettingsRepository,
            Parameters,
            new ScheduleHelper(StandardDateTimeProvider.INSTANCE),
            FeatureFlagRepository,
            new ExplicitOrganisationProvider(Organisation),
            new CustomActionCodeRepositoryFactory(
                new ExplicitOrganisationProvider(Organisation),
                S3ClientFactory,
                new Repositories.CustomActionAssetsSettingsRepository(),
                FeatureFlagRepository
            ).Create(),
            DatabaseRepository,
            MasterConnectionFactory,
            new ETL.Interfacing.SqlEnrichment.CoreDatabasePlaceholderResolver(CoreDatabaseNames),
            LogErrorLogger
        ));
        // Users and the database repository are wrapped in Lazy because the user context's own
        // factory reads GlobalIdentifierLookup. The statements service is cast to the
        // identifier-context interface when its inner Lazy is evaluated, and the cast throws
        // InvalidCastException if the service does not implement it.
        LazyGlobalIdentifierLookup = new Lazy<IGlobalIdentifierLookup>(() => new Helpers.GlobalIdentifierLookup(
            new ExplicitOrganisationProvider(Organisation),
            new Lazy<IIdentifierContext<UserId, UserGuid>>(() => Users),
            FeatureFlagRepository,
            new Helpers.IdentifierLookup<UserId, UserGuid>(
                new ExplicitOrganisationProvider(Organisation),
                new Lazy<IIdentifierContext<UserId, UserGuid>>(() => Users)
            ),
            new Helpers.IdentifierLookup<DatabaseId, DatabaseGuid>(
                new ExplicitOrganisationProvider(Organisation),
                new Lazy<IIdentifierContext<DatabaseId, DatabaseGuid>>(() => DatabaseRepository)
            ),
            new Helpers.IdentifierLookup<StatementId, StatementGuid>(
                new ExplicitOrganisationProvider(Organisation),
                new Lazy<IIdentifierContext<StatementId, StatementGuid>>(() => (IIdentifierContext<StatementId, StatementGuid>)StatementsService)
            )
        ));
        // Each sync-only factory that starts with CheckSyncIsConfigured fails fast with a clear
        // exception when the sync connection string is blank, before any sync object is touched.
        LazyItemLogs = new Lazy<ItemLogContext>(() =>
        {
            CheckSyncIsConfigured();
            return new ItemLogContext(
                SyncEntities,
                new Contexts.SyncSource.Authorisation.SingleSourceAuthoriser(AuthorisationRequestor, SyncEntities)
            );
        });
        LazyItemRepository = new Lazy<Sync.Server.Item.IItemRepository>(() =>
        {
            CheckSyncIsConfigured();
            return new Sync.Server.Item.ItemRepository(SyncEntities.EFItems);
        });
        LazySyncSourceRepository = new Lazy<SyncSources.ISyncSourceRepository>(() =>
        {
            CheckSyncIsConfigured();
            return new SyncSources.SyncSourceRepository(SyncEntities, new ETL.Interfacing.SqlEnrichment.CoreDatabasePlaceholderResolver(CoreDatabaseNames), SyncConnectionCache);
        });
        LazyNextGenDatabaseIntegrationService = new Lazy<BuiltDatabase.INextGenDatabaseIntegrationService>(() => new BuiltDatabase.NextGenDatabaseIntegrationService(MasterEntities.EFDatabases, dbConnectionFactory));
        LazyItemLogCache = new Lazy<ISessionLogCache<EFItemLog>>(() => new ItemLogCache(SyncEntities.EFItemLogs));
        // The storage factory receives the Lazy sync-files location provider itself. That provider
        // therefore has to be assigned only before storage actually uses it, not before this
        // factory runs.
        LazyItemStorageFactory = new Lazy<Abstractions.IItemStorageFactory>(() =>
        {
            CheckSyncIsConfigured();
            return new Contexts.Item.Storage.ItemStorageFactory(
                Organisation,
                LazySyncFilesLocationProvider,
                SystemSettingsRepository,
                new SyncS3SettingsProvider(SystemSettingsRepository),
                SyncFeatureFlagRepository,
                S3ClientFactory,
                ItemLogCache,
                SyncEntities.EFItems,
                SyncEntities.ItemUploadSessions
            );
        });
        // The item context receives this context as its first two arguments. It pulls in sources,
        // the database repository, build logging and a data load session factory, so the first
        // read of Items builds all of those and needs a configured sync database.
        LazyItems = new Lazy<ItemContext>(() =>
        {
            CheckSyncIsConfigured();
            var coreDatabasePlaceholderResolver = new Dorlavex.Master.ETL.Interfacing.SqlEnrichment.CoreDatabasePlaceholderResolver(CoreDatabaseNames);
            return new ItemContext(
                this,
                this,
                MasterEntities,
                AuthorisationRequestor,
                DatabaseBuildFlagManager,
                SystemSettingsRepository,
                FeatureFlagRepository,
                SyncFeatureFlagRepository,
                ItemRepository,
                SyncReadCommittedConnectionFactory,
                MasterConnectionFactory,
                new ExplicitOrganisationProvider(Organisation),
                CustomPeriodTypeProvider,
                EventBus,
                QueryPlanner,
                new DataLineageAPI(DataPool, SyncReadUncommittedConnectionFactory),
                new Dorlavex.Master.RealTime.RealTimeDatabaseUpdateCreator(),
                SyncConnectionCache,
                ItemLogCache,
                BaseSettings,
                StandardDateTimeProvider.INSTANCE,
                SyncEntities,
                DatabaseMetadataProvider,
                DatabaseRepository,
                LogBuild,
                Sources,
                SyncItemDatabaseObjectRepository,
                new Dorlavex.Sync.Server.ItemData.SyncItemForDataQueryFactory(
                    SyncItemDatabaseObjectRepository,
                    new Dorlavex.Sync.Server.ItemData.TransformedSyncItemFactory(
                        new Dorlavex.Master.ETL.Interfacing.WorkingDaysAPI(MasterEntities.WorkingDays)
                   )
               ),
                LicenceSettings,
                SolutionsRepository,
                new Dorlavex.Sync.DataLoad.DataLoadSessionFactory(SyncEntities, SyncEntities.Columns, new SystemClock()),
                CoreDatabaseNames,
                InterimItemRepository
                
            );
        });
        LazyLines = new Lazy<ILineContext>(() => new LineContext(MasterEntities));
        LazyLogActivity = new Lazy<LogActivityContext>(() => new LogActivityContext(this, AuthorisationRequestor, new ExplicitOrganisationProvider(Organisation), LogErrorLogger));
        LazyLogBuild = new Lazy<ILogBuildContext>(() => new LogBuildContext(MasterEntities));
        // The sync connection cache and the read-committed factory are bound to the stored sync
        // string. The master cache and factory wrap plain connections bound to the master string.
        LazySyncConnectionCache = new Lazy<Shared.Sql.Connection.ISyncSqlConnectionCache>(() => new IsolatedReadCommittedSqlConnectionCache(SyncConnectionString, new IsolatedReadCommittedSqlConnectionFactory()));
        LazyMasterConnectionCache = new Lazy<Shared.Sql.Connection.IMasterSqlConnectionCache>(() => new Connections.SqlConnectionCache(MasterConnectionString, new WrappedSqlConnectionFactory()));
        LazySyncReadCommittedConnectionFactory = new Lazy<Abstractions.Connection.IIsolatedReadCommittedSyncSqlConnectionFactory>(() => new BoundIsolatedReadCommittedSqlConnectionFactory(SyncConnectionString, new IsolatedReadCommittedSqlConnectionFactory()));
        // The read-uncommitted sync factory is used by the project validator and by the data
        // lineage API behind the item context.
        LazySyncReadUncommittedConnectionFactory = new Lazy<Abstractions.Connection.IIsolatedReadUncommittedSyncSqlConnectionFactory>(() => new BoundIsolatedReadUncommittedBoundSqlConnectionFactory(SyncConnectionString, new IsolatedReadUncommittedSqlConnectionFactory()));
        LazyMasterConnectionFactory = new Lazy<Connections.IMasterSqlConnectionFactory>(() => new BoundSqlConnectionFactory(MasterConnectionString, new WrappedSqlConnectionFactory()));
        LazyLogSync = new Lazy<LogSyncContext>(() => new LogSyncContext(MasterEntities, UserProvider, AuthorisationRequestor));
        LazyNotifications = new Lazy<INotificationContext>(() => new NotificationContext(MasterEntities, StandardDateTimeProvider.INSTANCE));
        LazyParameters = new Lazy<ParameterContext>(() => new ParameterContext(this, AuthorisationRequestor));
        LazyProfiles = new Lazy<ProfileContext>(() => new ProfileContext(this, AuthorisationRequestor, LogErrorLogger));
        LazyProfileSettings = new Lazy<IProfileSettingContext>(() => new ProfileSettingContext(MasterEntities, AuthorisationRequestor, new Helpers.ProfileSettings.LicenceRestrictedProfileSettingProvider(LicenceSettings)));
        LazyDatabaseSettings = new Lazy<IDatabaseSettingsContext>(() => new DatabaseSettingsContext(DatabaseAuthoriser, MasterEntities, BaseSettings));
        LazyQuery = new Lazy<QueryContext>(() => new QueryContext(this, LazyDatabaseSettings.Value, BaseSettings, new LogQueryContext(MasterEntities, AuthorisationRequestor), LicenceSettings, SystemSettingsRepository, FeatureFlagRepository, StatementLayoutsService, DatabaseRepository, LogErrorLogger, LazyDefinedPeriods.Value));
        LazyRestrictions = new Lazy<IRestrictionsProvider>(() => new RestrictionContext(DatabaseRepository, LazyDatabaseSettings.Value, UserDatabaseContext, LazyUsers.Value));
        LazyRestrictionSummaries = new Lazy<IRestrictionSummaryProvider>(() => new RestrictionSummaryContext(DatabaseRepository, DatabaseMetadataProvider, LazyDatabaseSettings.Value, LazyUserDatabaseContext.Value));
        // Session authorisation uses a cache fetched by organisation ID, so every context built
        // for the same organisation asks for it under the same key.
        LazySessions = new Lazy<IInternalSessionContext>(() => new SessionContext(MasterEntities, MasterConnectionCache, AuditLogger, AuthorisationRequestor, Security.SessionAuthorizationCache.GetForOrg(Organisation.ID)));
        // Base settings are the root of the settings graph: feature flags, system settings,
        // licence settings, database settings and the setting context all read through them.
        LazyBaseSettings = new Lazy<IBaseSettingContext>(() => new BaseSettingContext(MasterEntities, new Contexts.SettingHelpers.EncryptSettingIfApplicable(), StandardDateTimeProvider.INSTANCE, UserProvider));
        // Feature flags combine raw base settings with the authorised setting context. Reading a
        // flag therefore builds the settings authoriser and, through it, the profile settings.
        LazyFeatureFlagRepository = new Lazy<IFeatureFlagRepository>(() => new Repositories.FeatureFlagRepository(BaseSettings, Settings, new ExplicitOrganisationProvider(Organisation)));
        LazySyncFeatureFlagRepository = new Lazy<Abstractions.ISyncFeatureFlagRepository>(() => new Repositories.SyncFeatureFlagRepository(BaseSettings));
        LazyFSEntities = new Lazy<FS.Entities.IFSEntities>(() => new FS.Entities.FSEntities(MasterConnectionString));
        LazyGetStatementAccountMappingHandler = new Lazy<FS.Handlers.IGetStatementAccountMappingHandler>(() => new ETL.Interfacing.FS.GetStatementAccountMapping(SyncReadCommittedConnectionFactory));
        // The statements service gets the requestor and restrictions as Lazy objects. If it was
        // created, it is disposed along with the master connections.
        LazyStatementsService = new Lazy<FS.IStatementsService>(() => FS.StatementsService.CreateWithMasterConnectionString(MasterConnectionString, LazyAuthorisationRequestor, LazyRestrictions));
        LazyStatementAccountService = new Lazy<FS.IStatementAccountService>(() => new FS.StatementAccountService(LazyGetStatementAccountMappingHandler.Value, MasterConnectionCache));
        LazyFinancialCurrencyService = new Lazy<FS.IFinancialCurrencyService>(() => new FS.FinancialCurrencyService(FSEntities, AuthorisationRequestor));
        LazyFinancialYearBandService = new Lazy<FS.IFinancialYearBandService>(() => new FS.FinancialYearBandService(FSEntities, AuthorisationRequestor));
        LazyExchangeRateService = new Lazy<FS.IExchangeRateService>(() => new FS.ExchangeRateService(FSEntities, AuthorisationRequestor));
        // The exchange-rate-and-sync service reads the item-object repository and the sync cache
        // Values as soon as it is built.
        LazyExchangeRateAndSyncService = new Lazy<FS.IExchangeRateAndSyncService>(() => new Master.FSServices.ExchangeRateAndSyncService(ExchangeRateService, LazySyncItemDatabaseObjectRepository.Value, LazySyncConnectionCache.Value, Settings));
        LazyRetainedEarningsMappingService = new Lazy<FS.IRetainedEarningsMappingService>(() => new FS.RetainedEarningsMappingService(FSEntities));
        
        LazySessionSummaryProvider = new Lazy<App.ISessionSummaryProvider>(() => new App.SessionSummaryProvider(new ExplicitOrganisationProvider(Organisation), AuthorisationRequestor, InternalSessions));
        LazyCustomPeriodTypeProvider = new Lazy<Abstractions.ICustomPeriodTypeProvider>(() => new Master.ETL.Interfacing.CustomPeriodTypeProvider(MasterEntities));
        LazyPostSyncActionSolutionService = new Lazy<PostSyncActions.IPostSyncActionSolutionService>(() =>  new PostSyncActions.PostSyncActionSolutionService(
            AuthorisationRequestor,
            SyncSourceRepository,
            SessionSummaryProvider,
            CustomPeriodTypeProvider,
            new PostSyncActions.ViewColumnResolver(
                new Caches.SyncViewPreviewCreator(
                    SyncReadCommittedConnectionFactory,
                    CoreDatabaseNames
                ),
                AuthorisationRequestor
            )
        )
        );
        // The staging runner creates its own read-committed factory and clock. The local factory
        // feeds only its query planner and the runner itself; the view column resolver still uses
        // the context-wide factory.
        LazyStagingActionRunner = new Lazy<Sync.Processing.Source.PostSyncActions.IStagingActionRunner>(() => {
            var syncReadCommittedConnectionFactory = new BoundIsolatedReadCommittedSqlConnectionFactory(SyncConnectionString, new IsolatedReadCommittedSqlConnectionFactory()); 
            var clock = new SystemClock();
            return new PostSyncActions.StagingActionRunner(
                syncReadCommittedConnectionFactory,
                new Helpers.CustomAction.SyncAPI(this),
                new PostSyncActions.PostSyncActionService(
                    new PostSyncActions.PostSyncActionRepository(
                        SyncEntities,
                        MasterEntities,
                        SyncConnectionCache,
                        new PostSyncActions.PostSyncActionEntityQueryFactoryProvider(
                            SyncEntities,
                            new PostSyncActions.Logs.PostSyncActionLogsMapModelToEntitiesProvider(),
                            new PostSyncActions.PostSyncActionHistories.PostSyncActionHistoriesMapModelToEntitiesProvider()
                        )
                    ),
                    SyncSourceRepository,
                    AuthorisationRequestor,
                    SessionSummaryProvider,
                    new Helpers.QueryPlan.EstimatedQueryPlanner(syncReadCommittedConnectionFactory, CoreDatabaseNames),
                    CustomPeriodTypeProvider,
                    new PostSyncActions.ViewColumnResolver(
                        new Caches.SyncViewPreviewCreator(
                            SyncReadCommittedConnectionFactory,
                            CoreDatabaseNames
                        ),
                        AuthorisationRequestor
                    )
                ),
                new DataLoadService(
                    SyncConnectionCache,
                    EventBus,
                    new Sync.DataLoad.Item.SnapshotPeriodCalculator(
                        CustomPeriodTypeProvider
                    )
                ),
                SyncFeatureFlagRepository,
                SystemSettingsRepository,
                SyncEntities,
                new Sync.Processing.Item.SnapshotMomentCalculator(User), 
                new SyncDataTypedColumnsProvider(),
                new DataLoadSessionFactory(SyncEntities, SyncEntities.Columns, clock),
                clock
            );
        });
        LazyStatementLayoutService = new Lazy<FS.IStatementLayoutsService>(() => new FS.StatementLayoutsService(FSEntities, AuthorisationRequestor));
        LazyFinancialStatementService = new Lazy<FS.IFinancialStatementService>(() => new FS.FinancialStatementService(
            StatementAccountService,
            FinancialCurrencyService,
            FinancialYearBandService,
            ExchangeRateService,
            RetainedEarningsMappingService
        ));
        // The settings authoriser reads profile settings and takes the Lazy requestor. System
        // settings and the setting context both go through it, so the three form one chain over
        // base settings.
        LazySettingsAuthoriser = new Lazy<Authorisers.ISettingsAuthoriser>(() => new Authorisers.SettingsAuthoriser(this.LazyAuthorisationRequestor, ProfileSettings));
        LazySystemSettingsRepository = new Lazy<ISystemSettingRepository>(() => new Repositories.SystemSettingRepository(BaseSettings, SettingsAuthoriser, UserProvider));
        LazySettings = new Lazy<IInternalSettingContext>(() => new SettingContext(MasterEntities, UserProvider, BaseSettings, SettingsAuthoriser, AuthorisationRequestor, StandardDateTimeProvider.INSTANCE, new Contexts.SettingHelpers.EncryptSettingIfApplicable()));
        LazyLicenceSettings = new Lazy<ILicenceSettingContext>(() => new LicenceSettingContext(MasterEntities, BaseSettings, new Licencing.LicenceHelper()));
        // Solutions read the favourites Value directly and the post-sync action service, which
        // needs the sync source repository. Building solutions therefore requires sync to be
        // configured.
        LazySolutions = new Lazy<IInternalSolutionContext>(() => new SolutionContext(AuthorisationRequestor, CustomPeriodTypeContext, MasterEntities, SyncEntities, this, DatabaseBuildFlagManager, SyncItemDatabaseObjectRepository, LazyFavourites.Value, new Contexts.Solutions.SolutionTemplateIntegrationFilter(FeatureFlagRepository, Organisation), PostSyncActionSolutionService));
        LazySourceAuthoriserContext = new Lazy<Contexts.SyncSource.Authorisation.ISourceAuthoriserContext>(() => new Contexts.SyncSource.Authorisation.SourceAuthoriserContext(
            new Contexts.SyncSource.Authorisation.AllSourcesAuthoriser(AuthorisationRequestor),
            SingleSourceAuthoriser));
        LazySingleSourceAuthoriser = new Lazy<Contexts.SyncSource.Authorisation.ISingleSourceAuthoriser>(() => new Contexts.SyncSource.Authorisation.SingleSourceAuthoriser(AuthorisationRequestor, SyncEntities));
        LazySyncItemDatabaseObjectRepository = new Lazy<Sync.Server.ItemData.ISyncItemDatabaseObjectRepository>(() =>
        {
            var coreDatabasePlaceholderResolver = new Dorlavex.Master.ETL.Interfacing.SqlEnrichment.CoreDatabasePlaceholderResolver(CoreDatabaseNames);
            return new Sync.Server.ItemData.SyncItemDatabaseObjectRepository(SyncEntities.EFItems, SyncConnectionCache, coreDatabasePlaceholderResolver);
        });
        // The source log cache and its read-only repository are created once here. They are shared
        // by the start, end and fail pipelines and by the source context itself, so all
        // sync-lifecycle commands see one cache.
        LazySources = new Lazy<SourceContext>(() =>
        {
            CheckSyncIsConfigured();

            var isolatedReadCommittedSqlConnectionFactory = new BoundIsolatedReadCommittedSqlConnectionFactory(SyncConnectionString, new IsolatedReadCommittedSqlConnectionFactory());

            // The process-source handler runs inside a unit-of-work decorator over the sync
            // entities. Its step factory and the short-circuit evaluator share one local
            // read-committed factory, and the staging runner is passed as a Lazy.
            var processSourceCommandHandler =
                new CommandUnitOfWorkDecorator<ProcessSourceCommand, ISyncEntities>(
                    SyncEntities,
                    new Dorlavex.Sync.Processing.Source.ProcessSourceHandler(
                        SyncEntities.EFSources,
                        new Sync.Processing.Source.Steps.SourceStepFactory(
                            SyncEntities,
                            new BoundIsolatedReadUncommittedBoundSqlConnectionFactory(SyncConnectionString, new IsolatedReadUncommittedSqlConnectionFactory()),
                            isolatedReadCommittedSqlConnectionFactory,
                            new SyncCustomPeriodTypeAPI(
                                MasterEntities,
                                new Contexts.CustomPeriodContext(MasterEntities),
                                new Contexts.CustomPeriodTypeContext(MasterEntities),
                                DefinedPeriods,
                                new Shared.EF.Transactions.SynchronisationFactory(),
                                LogErrorLogger,
                                DatabaseMetadataProvider,
                                new ExplicitOrganisationProvider(Organisation),
                                DatabaseRepository),
                            SyncItemDatabaseObjectRepository,
                            EventBus,
                            new ETL.Interfacing.SqlEnrichment.CoreDatabasePlaceholderResolver(CoreDatabaseNames),
                            LazyStagingActionRunner),
                        new SourceLogShortCircuitEvaluator(isolatedReadCommittedSqlConnectionFactory)));

            var sourceLogCache = new SourceLogCache(SyncEntities.EFSourceLogs);
            var sourceLogReadOnlyRepository = new SourceLogReadOnlyRepository(sourceLogCache);

            // Nesting, innermost first: the start handler, the validation decorator with its
            // validator, and the session-creation unit of work that also updates the source log
            // cache. The ancillary data purge with the sync cache is the outermost layer.
            var syncStartCommandHandler =
                new AncilliaryDataPurgeDecorator(
                    new SessionCreationUnitOfWorkDecorator<SourceSyncStartCommand, EFSourceLog>(
                        new SourceSyncStartCommandValidationDecorator(
                            new Dorlavex.Sync.Server.Source.SyncStart.SourceSyncStartCommandHandler(SyncEntities.EFSources, SyncEntities.EFSourceLogs, SyncEntities.UploadSessions, ItemStorageFactory),
                            new Dorlavex.Sync.Server.Source.SyncStart.SourceSyncStartCommandValidator()),
                        sourceLogCache, SyncEntities),
                    SyncConnectionCache);

            // For sync end the layers, innermost first, are: handler, unit of work, fail-safe
            // master-log creation, fail-safe source-log truncation, then the termination
            // notification. The notification also gets the source set, the log repository, the
            // organisation subdomain and the event bus.
            var syncTerminationCommandDecorated = new SyncTerminationNotificationDecorator<SyncEndCommand>(new FailSafeTruncateSourceLogsDecorator(new FailSafeCreateMasterLogDecorator<SyncEndCommand>(new CommandUnitOfWorkDecorator<SyncEndCommand, ISyncEntities>(SyncEntities, new SyncEndCommandHandler(SyncEntities.EFSources, sourceLogReadOnlyRepository, StandardDateTimeProvider.INSTANCE)), sourceLogReadOnlyRepository, LogSync,
                LogErrorLogger), SyncConnectionCache, LogErrorLogger), SyncEntities.EFSources, sourceLogReadOnlyRepository, Organisation.Subdomain, EventBus);

            // Sync fail uses the same layering without the truncation step, and the whole chain is
            // wrapped once more in the exception-suppression decorator with the error logger.
            var syncFailCommandHandler = new ExceptionSuppressionDecorator(new SyncTerminationNotificationDecorator<SyncFailCommand>(
                        new FailSafeCreateMasterLogDecorator<SyncFailCommand>(new CommandUnitOfWorkDecorator<SyncFailCommand, ISyncEntities>(SyncEntities,
                            new Dorlavex.Sync.Server.Source.SyncFail.SyncFailCommandHandler(SyncEntities.EFSources, sourceLogReadOnlyRepository, StandardDateTimeProvider.INSTANCE)), sourceLogReadOnlyRepository, LogSync, LogErrorLogger),
                    SyncEntities.EFSources, sourceLogReadOnlyRepository, Organisation.Subdomain, EventBus), LogErrorLogger);
            CheckSyncIsConfigured();
            SyncProcessingStrategy s;
            // The strategy comes from a global setting read without authorisation. When the
            // setting is missing or does not parse, TryParse leaves s at the enum's default value,
            // and that default is what reaches the log key generator.
            Enum.TryParse<SyncProcessingStrategy>(InternalSettings.WithoutAuth_GetGlobalValue("ETL_Sync_Processing_Strategy"), out s);
            return new SourceContext(this, MasterEntities, AuthorisationRequestor, DatabaseBuildFlagManager, new Contexts.SyncSource.Storage.S3SourceStorageFactory(Organisation, SystemSettingsRepository, S3ClientFactory, new Contexts.SyncSource.Storage.SyncConfigFileSanitiser()),
new Contexts.SourceLog.Storage.S3SyncLogStorageFactory(Organisation, SystemSettingsRepository, S3ClientFactory, StandardDateTimeProvider.INSTANCE), AuditLogger, SyncLogEntries,
                SystemSettingsRepository, new ExplicitOrganisationProvider(Organisation), processSourceCommandHandler, syncStartCommandHandler, syncTerminationCommandDecorated, syncFailCommandHandler, SyncEntities,
                ProjectValidator, sourceLogCache, new Sync.Processing.Util.SyncLogKeyGenerator(s, new GuidProvider()), BrandProvider, SolutionsRepository, InterimSourceRepository);
        });
        // Source logs authorise through the context-wide single-source authoriser; the item log
        // context above builds its own instance instead.
        LazySourceLogs = new Lazy<SourceLogContext>(() =>
        {
            CheckSyncIsConfigured();
            return new SourceLogContext(
                SyncEntities,
                SingleSourceAuthoriser,
                new Master.Contexts.SourceLog.GetBySourceLogIDQueryHandler(SyncEntities),
                new Master.Contexts.SourceLog.GetHasAnyStartedInTimeRangeHandler(SyncEntities)
            );
        });
        // Subscriptions read the dashboards Value directly, so building them also builds the
        // dashboard context.
        LazySubscribes = new Lazy<ISubscribeContext>(() => new SubscribeContext(MasterEntities, new Contexts.Subscription.Authoriser(AuthorisationRequestor), StandardDateTimeProvider.INSTANCE, LazyDashboards.Value, AuditLogger, AuthorisationRequestor));
        // The username is read from User once, when this logger is built, and wrapped in an
        // explicit username provider. Building the error logger therefore resolves the current
        // user model.
        LazyLogErrorLogger = new Lazy<Shared.Logging.Logger.ApplicationErrors.IApplicationErrorLogger>(() => new Helpers.LogErrorLogger(MasterConnectionFactory, new ExplicitUsernameProvider(User.Username), new Helpers.Logging.SystemEventLogEntryWriter()));
        LazySyncLogEntries = new Lazy<SyncLogEntryContext>(() =>
        {
            CheckSyncIsConfigured();
            return new SyncLogEntryContext(SyncEntities);
        });
        LazySyncScriptLogs = new Lazy<SyncScriptLogContext>(() =>
        {
            CheckSyncIsConfigured();
            return new SyncScriptLogContext(SyncEntities, SyncConnectionCache, AuthorisationRequestor, SyncScripts);
        });
        LazySyncScripts = new Lazy<SyncScriptContext>(() =>
        {
            CheckSyncIsConfigured();

            var coreDatabasePlonholderResolver = new ETL.Interfacing.SqlEnrichment.CoreDatabasePlaceholderResolver(CoreDatabaseNames);
            return new SyncScriptContext(SyncEntities, AuthorisationRequestor, DatabaseBuildFlagManager, SystemSettingsRepository, SyncConnectionCache, SyncReadCommittedConnectionFactory, SyncSourceRepository, coreDatabasePlonholderResolver, SolutionsRepository, LazyStagingActionRunner);
        });
        LazySequenceService = new Lazy<IUserDatabaseSequenceService>(() => new UserDatabaseSequenceService(Users, MasterEntities));
        // The user database context gets a new restriction XML validator and the shared global
        // identifier lookup, which links user databases back to users.
        LazyUserDatabaseContext = new Lazy<UserDatabaseContext>(() => new UserDatabaseContext(MasterEntities, DatabaseRepository, LazyDefinedPeriods.Value, UnauthenticatedUsers, AuditLogger, AuthorisationRequestor, SequenceService, StandardDateTimeProvider.INSTANCE, new Models.RestrictionXmlUtilities.RestrictionXmlValidator(), GlobalIdentifierLookup));
        LazyUserDatabaseRepository = new Lazy<IUserDatabaseRepository>(() => new Repositories.UserDatabaseRepository(UsersAuthoriser, AuthorisationRequestor, UserDatabaseContext));
        LazyDatabaseMetadataProvider = new Lazy<IDatabaseMetadataProvider>(() => new Contexts.Database.DatabaseMetadataProvider(MasterConnectionCache, DatabaseRepository));
        LazyDatabaseModelEnricher = new Lazy<Contexts.Database.IDatabaseModelEnricher>(() => new Contexts.Database.DatabaseModelEnricher(MasterEntities));
        LazyUserFavourites = new Lazy<IUserFavouriteContext>(() => new UserFavouriteContext(MasterEntities));
        LazyUserFolder = new Lazy<IUserFolderContext>(() => new UserFolderContext(MasterEntities));
        LazyUserMeasureFormatting = new Lazy<IUserMeasureFormattingContext>(() => new UserMeasureFormattingContext(MasterEntities));
        LazyIsCloudy = new Lazy<Shared.App.IIsCloudy>(() => new Shared.App.ExplicitIsCloudy(Organisation.IsCloud));
        LazyUsersAuthoriser = new Lazy<Authorisers.IUserAuthoriser>(() => new Authorisers.UserAuthoriser(LazyAuthorisationRequestor, UnauthenticatedUsers, ProfileSettings, FeatureFlagRepository, SystemSettingsRepository, BaseSettings, LazyIsCloudy.Value));
        // The unauthenticated user context gets the constructor's username provider, which may be
        // null.
        LazyUnauthenticatedUsers = new Lazy<Contexts.Users.IUnauthenticatedUserContext>(() => new Contexts.Users.UnauthenticatedUserContext(MasterEntities, usernameProvider));
        // Insert and delete go through two separate proxy objects over the same login-attempt set.
        // The login-attempt context also receives that set directly.
        LazyDbSetWriteProxyInsert = new Lazy<IInsert<EFUserLoginAttempt>>(() => 
            new DbSetWriteProxy<EFUserLoginAttempt>(MasterEntities.EFUserLoginAttempts));
        LazyDbSetWriteProxyDelete = new Lazy<IDelete<EFUserLoginAttempt>>(() => 
            new DbSetWriteProxy<EFUserLoginAttempt>(MasterEntities.EFUserLoginAttempts));
        LazyUserLoginAttempt = new Lazy<Contexts.Login.IUserLoginAttemptContext>(() => 
            new Contexts.Login.UserLoginAttemptContext<EFUserLoginAttempt>(MasterEntities, SystemSettingsRepository, DbSetWriteProxyInsert, DbSetWriteProxyDelete, MasterEntities.EFUserLoginAttempts, StandardDateTimeProvider.INSTANCE));
        // Users is built with much of the context graph, including solutions, favourites, folders,
        // sessions and settings. Several of these are read as Values right away, so the first read
        // of Users is costly.
        LazyUsers = new Lazy<UserContext>(() => new UserContext(this, MasterEntities, AuthorisationRequestor, UnauthenticatedUsers, UsersAuthoriser, InternalSettings, SystemSettingsRepository, InternalSessions, UserSettingRepository, AuditLogger, new Helpers.LicenceRequestValidation.LicenceRequestValidator(AuthorisationRequestor, LicenceSettings), LazyDefinedPeriods.Value, DatabaseRepository, LazySolutions.Value, MasterDbContextTransactionManager, new ExplicitOrganisationProvider(Organisation), LazyFavourites.Value, LazyFolders.Value, new ScheduleHelper(StandardDateTimeProvider.INSTANCE), new Entities.EFUserToAuthorisationRequestorMapper(LicenceRestrictedProfileSettingProvider), GlobalIdentifierLookup, new GuidProvider(), UserLoginAttempt, MasterEntities.EFUsers));
        LazyUserSettingRepository = new Lazy<IUserSettingRepository>(() => new Repositories.UserSettingRepository(InternalSettings));
        LazyVersion = new Lazy<IVersionContext>(() => new VersionContext(MasterEntities, DatabaseBuildFlagManager, ProjectValidator));
        LazyWorkingDay = new Lazy<IWorkingDayContext>(() => new WorkingDayContext(MasterEntities));
        LazyBudgetService = new Lazy<BFP.IBudgetService>(() => new BFP.BudgetService(this, LazyAdhocSyncApiForBudgetPublication.Value, LazyAuthorisationRequestor, DatabaseAuthoriser));
        LazyPresentations = new Lazy<IInternalPresentationContext>(() => new PresentationContext(MasterEntities, AuthorisationRequestor));
        LazyPresentationWidgets = new Lazy<IPresentationWidgetContext>(() => new PresentationWidgetContext(MasterEntities));
        // When a build-queue factory is given, it is invoked here with MasterEntities. That
        // creates and opens the master entity context during construction; with no factory the
        // property stays null.
        HangfireQueueBuild = queueBuild?.Invoke(MasterEntities);
        // With no provider, the temp files location resolves to null instead of throwing.
        LazyTempFilesLocation = new Lazy<string>(tempFilesLocationProvider ?? (() => null));
        LazyUnifiedLoggerProvider = new Lazy<Master.Contexts.Logging.Unified.UnifiedLoggerProvider>(() => new Master.Contexts.Logging.Unified.UnifiedLoggerProvider(LogErrorLogger));
        // Re-creates the user-entity Lazy after the other lazies are in place. Its lambda reads
        // Username on first evaluation, so a user set earlier in the constructor is still picked
        // up.
        InitLazyUserEntity();
        LazyBookmarkContext = new Lazy<IBookmarkContext>(() => new BookmarkContext(MasterEntities, AuthorisationRequestor, StandardDateTimeProvider.INSTANCE));
        LazyMasterDbContextTransactionManager = new Lazy<Connections.IMasterDbContextTransactionManager>(() => new Connections.MasterDbContextTransactionManager(MasterEntities));
        LazyDorlavexConnectContext = new Lazy<IDorlavexConnectContext>(() => new DorlavexConnectContext(MasterEntities, MasterDbContextTransactionManager, DorlavexConnectVersionContext, new ScheduleHelper(StandardDateTimeProvider.INSTANCE), ConnectorRepository));
        LazyConnectorRepository = new Lazy<Connectors.IConnectorRepository>(() => new Connectors.ConnectorRepository(MasterEntities));
        // Connector permissions combine the administer and run permissions; the run permission in
        // turn depends on the administer permission and the connector repository.
        LazyConnectorPermissions = new Lazy<Connectors.Permissions.IConnectorPermissions>(() => new Connectors.Permissions.ConnectorPermissions(AdministerPermission, RunPermission));
        LazyAdministerPermission = new Lazy<Connectors.Permissions.IAdministerPermission>(() => new Connectors.Permissions.AdministerPermission(AuthorisationRequestor, UserSettingRepository));
        LazyRunPermission = new Lazy<Connectors.Permissions.IRunPermission>(() => new Connectors.Permissions.RunPermission(AuthorisationRequestor, AdministerPermission, ConnectorRepository));
        LazyDorlavexConnectVersionContext = new Lazy<IDorlavexConnectVersionContext>(() => new DorlavexConnectVersionContext(MasterEntities, AuthorisationRequestor, StandardDateTimeProvider.INSTANCE, DorlavexConnectMetadataContext, ConnectorRepository, UnauthenticatedUsers));
        LazyDorlavexConnectRunContext = new Lazy<IDorlavexConnectRunContext>(() => new DorlavexConnectRunContext(MasterEntities, StandardDateTimeProvider.INSTANCE, DorlavexConnectVersionContext));
        LazyDorlavexConnectMetadataContext = new Lazy<IDorlavexConnectMetadataContext>(() => new Contexts.DorlavexConnectMetadataContext(new ExternalFileAccessor(S3ClientFactory, new Repositories.DorlavexConnectSettingsRepository()), SystemSettingsRepository));
        LazySqlServerProperties = new Lazy<Infrastructure.SqlServerProperties>(() => new Infrastructure.SqlServerProperties(MasterConnectionFactory));
        LazyS3ClientFactory = new Lazy<AWS.S3.IS3ClientFactory>(() => new AWS.S3.S3ClientFactory());
        LazyDataPool = new Lazy<IDataPool>(() => new Sync.Server.DataPool(SyncEntities.EFItems));
        // Core database names are derived from the organisation. They feed placeholder replacement
        // in SQL across the sync, item, script and post-sync code built above.
        LazyCoreDatabaseNames = new Lazy<Dorlavex.Master.ETL.Interfacing.SqlEnrichment.ICoreDatabaseNames>(() => new Dorlavex.Master.ETL.Interfacing.SqlEnrichment.CoreDatabaseNames(Organisation));
    }

    #region Organisation

    public IDatabaseStore DatabaseStore => LazyDatabaseStore.Value;

    public App.ISyncFilesLocationProvider SyncFilesLocationProvider => LazySyncFilesLocationProvider.Value;

    /// <summary>
    /// The constructor never sets this. Code outside must assign it before
    /// SyncFilesLocationProvider or SyncFilesLocation is read, or those reads throw
    /// NullReferenceException.
    /// </summary>
    public Lazy<App.ISyncFilesLocationProvider> LazySyncFilesLocationProvider { get; set; }

    public IOrganisation Organisation { get; }

    public IBrandProvider BrandProvider { get; }

    public IDataPool DataPool => LazyDataPool.Value;

    internal IEventBus EventBus { get; }

    private ETL.Interfacing.SqlEnrichment.ICoreDatabaseNames CoreDatabaseNames => LazyCoreDatabaseNames.Value;

    private Lazy<ETL.Interfacing.SqlEnrichment.ICoreDatabaseNames> LazyCoreDatabaseNames { get; }

    /// <summary>
    /// Delegates to the user context, so calling it builds Users and its dependencies.
    /// </summary>
    public bool IsThereAPartnerUser() => Users.IsThereAPartnerUser();

    /// <summary>
    /// Replaces placeholders in the given text with this organisation's core database names. A new
    /// replacement object is created and evaluated on each call.
    /// </summary>
    public string SubstitutePlaceholderString(string stringWithPlaceHolder) =>
        new ETL.Interfacing.SqlEnrichment.PlaceholderReplacedSQL(stringWithPlaceHolder, CoreDatabaseNames).Value();

    #endregion

    #region Master Entity Context

    [Obsolete("Inject ICRMSqlConnectionFactory")]
    internal string CRMConnectionString { get; }

    /// <summary>
    /// True unless the constructor received master entities from its caller.
    /// </summary>
    private bool ShouldDisposeMasterEntities { get; } = true;

    [Obsolete("Inject IMasterSqlConnectionFactory")]
    public string MasterConnectionString { get; }

    /// <summary>
    /// The first read opens the master entity connection, unless an instance was supplied.
    /// </summary>
    internal IMasterEntities MasterEntities => LazyMasterEntities.Value;

    private Lazy<IMasterEntities> LazyMasterEntities { get; }

    [Obsolete("Inject IMasterSqlConnectionCache")]
    internal SqlConnection MasterSqlConnection => LazyMasterSqlConnection.Value;

    private Lazy<SqlConnection> LazyMasterSqlConnection { get; }

    /// <summary>
    /// Only one master transaction may be open at a time. A committed or rolled-back SqlTransaction
    /// reports a null Connection, so a new one may begin after it. The first call also opens the
    /// shared raw master connection.
    /// </summary>
    [Obsolete("Use IMasterDbContextTransactionManager. Can be injected provided other contexts are also being injected. Otherwise use property on MasterContext for now.")]
    public void BeginMasterSqlConnectionTransaction()
    {
        if (MasterSqlConnectionTransaction?.Connection != null)
            throw new InvalidOperationException();

        MasterSqlConnectionTransaction = MasterSqlConnection.BeginTransaction();
    }

    /// <summary>
    /// The transaction used, if any, for every query on the MasterSqlConneciton.
    /// </summary>
    /// <remarks>
    /// Call BeginMasterSqlConnectionTransaction to begin the transaction (call EndMasterSqlConnectionTransaction to commit it).
    /// </remarks>
    public SqlTransaction MasterSqlConnectionTransaction { get; private set; }

    /// <summary>
    /// Throws if nothing was begun or the transaction already finished. Otherwise it commits,
    /// disposes and clears the transaction so Begin can run again.
    /// </summary>
    [Obsolete("Use IMasterDbContextTransactionManager. Can be injected provided other contexts are also being injected. Otherwise use property on MasterContext for now.")]
    public void EndMasterSqlConnectionTransaction()
    {
        if (MasterSqlConnectionTransaction == null || MasterSqlConnectionTransaction.Connection == null)
            throw new InvalidOperationException();

        MasterSqlConnectionTransaction.Commit();
        MasterSqlConnectionTransaction.Dispose();

        MasterSqlConnectionTransaction = null;
    }

    /// <summary>
    /// Each call returns a new open connection owned by the caller; only the one held by the Lazy
    /// master connection is disposed by this context.
    /// </summary>
    [Obsolete("Inject IMasterSqlConnectionFactory")]
    internal SqlConnection CreateMasterSqlConnection()
    {
        var connection = new SqlConnection(MasterConnectionString);
        connection.Open();
        return connection;
    }

    /// <summary>
    /// The master connection string is set as the provider string on a builder seeded with the
    /// entity metadata string. The connection is opened at once, so connection failures appear on
    /// first use of MasterEntities, not on the first query.
    /// </summary>
    private IMasterEntities CreateMasterEntities()
    {
        var sqlConnectionStringBuilder = new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder(MASTER_ENTITY_CONNECTION_STRING)
        {
            ProviderConnectionString = MasterConnectionString
        };

        var masterEntities = new MasterEntities(sqlConnectionStringBuilder.ConnectionString);
        masterEntities.Database.Connection.Open();
        return masterEntities;
    }

    /// <summary>
    /// Disposes, in order, the explicit transaction, the raw connection, the connection cache, the
    /// owned entity context, the statements service and the query context. The IsValueCreated
    /// guards prevent creating an object just to dispose it.
    /// </summary>
    private void DisposeMasterConnections()
    {
        MasterSqlConnectionTransaction?.Dispose();

        if (LazyMasterSqlConnection.IsValueCreated)
            LazyMasterSqlConnection.Value.Dispose();

        if (LazyMasterConnectionCache.IsValueCreated)
            LazyMasterConnectionCache.Value.Dispose();

        if (ShouldDisposeMasterEntities && LazyMasterEntities.IsValueCreated)
        {
            // Stops model from being inadvertently committed in the case of GeneratedModelSql exception
            LazyMasterEntities.Value.DbContextConnectionWrapper.CurrentTransaction?.Rollback();

            LazyMasterEntities.Value.Dispose();
        }

        if (LazyStatementsService.IsValueCreated)
            LazyStatementsService.Value.Dispose();

        if (LazyQuery.IsValueCreated)
            LazyQuery.Value.Dispose();
    }

    #endregion

    #region Rebates Entity Context

    [Obsolete("Inject IRebatesSqlConnectionFactory")]
    internal string RebatesConnectionString { get; }

    [Obsolete("Inject IRebatesSqlConnectionCache")]
    internal SqlConnection RebatesSqlConnection => LazyRebatesSqlConnection.Value;

    private Lazy<SqlConnection> LazyRebatesSqlConnection { get; }

    /// <summary>
    /// Same single-transaction rule as the master pair, applied to the raw rebates connection,
    /// which the first call opens.
    /// </summary>
    public void BeginRebatesSqlConnectionTransaction()
    {
        if (RebatesSqlConnectionTransaction?.Connection != null)
            throw new InvalidOperationException();

        RebatesSqlConnectionTransaction = RebatesSqlConnection.BeginTransaction();
    }

    public SqlTransaction RebatesSqlConnectionTransaction { get; private set; }

    /// <summary>
    /// Throws when no live rebates transaction exists. Otherwise it commits, disposes and clears it
    /// so a new one can begin.
    /// </summary>
    public void EndRebatesSqlConnectionTransaction()
    {
        if (RebatesSqlConnectionTransaction == null || RebatesSqlConnectionTransaction.Connection == null)
            throw new InvalidOperationException();

        RebatesSqlConnectionTransaction.Commit();
        RebatesSqlConnectionTransaction.Dispose();

        RebatesSqlConnectionTransaction = null;
    }

    /// <summary>
    /// Opens a new rebates connection; this is the factory behind the Lazy rebates connection.
    /// </summary>
    private SqlConnection CreateRebatesSqlConnection()
    {
        var connection = new SqlConnection(RebatesConnectionString);
        connection.Open();
        return connection;
    }

    /// <summary>
    /// Releases the rebates transaction and connection only if they were created; rebates has no
    /// entity context to dispose.
    /// </summary>
    private void DisposeRebatesConnections()
    {
        RebatesSqlConnectionTransaction?.Dispose();

        if (LazyRebatesSqlConnection.IsValueCreated)
            LazyRebatesSqlConnection.Value.Dispose();
    }

    #endregion

    #region Sync Entity Context

    /// <summary>
    /// Each connection handed out by NewSyncSqlConnection is recorded here and disposed with the
    /// context. The list only grows, so each read of that property keeps one more connection
    /// referenced until Dispose.
    /// </summary>
    private IList<SqlConnection> DishedOutSyncSqlConnections { get; } = new List<SqlConnection>();

    /// <summary>
    /// This connection is used by the IsolatedReadCommittedSqlConnectionFactory to give each API connection 
    /// </summary>
    [Obsolete("Inject IIsolatedReadCommittedSyncSqlConnectionFactory")]
    internal SqlConnection NewSyncSqlConnection
    {
        // Each read opens a fresh sync connection with its isolation reset to read committed;
        // reading the property twice gives two connections.
        get
        {
            var conn = CreateSyncSqlConnection();
            DishedOutSyncSqlConnections.Add(conn);
            return conn;
        }
    }

    [Obsolete("Inject IIsolatedReadCommittedSyncSqlConnectionFactory")]
    internal string SyncConnectionString { get; }

    private bool ShouldDisposeSyncEntities { get; } = true;

    /// <summary>
    /// The first read creates and opens the sync entity context, unless an instance was supplied,
    /// and throws for a blank sync string.
    /// </summary>
    internal ISyncEntities SyncEntities => LazySyncEntities.Value;

    private Lazy<ISyncEntities> LazySyncEntities { get; }

    [Obsolete("Inject ISyncSqlConnectionCache")]
    internal SqlConnection SyncSqlConnection => LazySyncSqlConnection.Value;

    private Lazy<SqlConnection> LazySyncSqlConnection { get; }

    /// <summary>
    /// Calls nest by reference count. Only the outermost start begins a transaction, on both the
    /// raw sync connection and the cache's wrapped connection. For example, Start, Start, Finish
    /// leaves the count at one with both transactions still open.
    /// </summary>
    internal void StartSyncSqlConnectionTransaction()
    {
        SyncSqlConnectionTransactionRefCount++;

        if (SyncSqlConnectionTransaction == null)
        {
            SyncSqlConnectionTransaction = SyncSqlConnection.BeginTransaction();
            SyncConnectionCache.WrappedSqlConnection.StartNewTransaction();
        }
    }

    /// <summary>
    /// The transaction used, if any, for every query on the SyncSqlConneciton.
    /// </summary>
    /// <remarks>
    /// Call StartSyncSqlConnectionTransaction to begin the transaction (call FinishSyncSqlConnectionTransaction to commit it).
    /// </remarks>
    public SqlTransaction SyncSqlConnectionTransaction { get; private set; }

    /// <summary>
    /// The commit happens only when the count returns to zero. After Start, Start, Finish, Finish,
    /// the second Finish commits, disposes and clears the raw transaction, then commits the wrapped
    /// cache transaction.
    /// </summary>
    internal void FinishSyncSqlConnectionTransaction()
    {
        SyncSqlConnectionTransactionRefCount--;

        if (SyncSqlConnectionTransactionRefCount == 0 && SyncSqlConnectionTransaction != null)
        {
            SyncSqlConnectionTransaction.Commit();
            SyncSqlConnectionTransaction.Dispose();

            SyncSqlConnectionTransaction = null;
            SyncConnectionCache.WrappedSqlConnection.CommitTransaction();
        }
    }

    /// <summary>
    /// Number of Start calls not yet matched by Finish; shared by the pair of methods above.
    /// </summary>
    private int SyncSqlConnectionTransactionRefCount { get; set; }

    /// <summary>
    /// Each call returns a new wrapper around the same shared sync connection.
    /// </summary>
    [Obsolete("Inject ISyncSqlConnectionCache")]
    internal WrappedSqlConnection GetWrappedSyncConnection() => new WrappedSqlConnection(SyncSqlConnection);

    /// <summary>
    /// Wraps a fresh connection that is tracked for disposal.
    /// </summary>
    [Obsolete("Inject IIsolatedReadCommittedSyncSqlConnectionFactory")]
    internal IWrappedDBConnection GetNewWrappedSyncSqlConnection()
    {
        return new WrappedSqlConnection(NewSyncSqlConnection);
    }

    /// <summary>
    /// Rejects a blank sync string before creating the entity context, then opens its connection
    /// immediately.
    /// </summary>
    private ISyncEntities CreateSyncEntities()
    {
        ThrowIfSyncConnectionStringIsInvalid();

        var syncEntities = new SyncEntities(SyncConnectionString);
        syncEntities.Database.Connection.Open();
        return syncEntities;
    }

    /// <summary>
    /// This path serves the shared lazy connection and every handed-out connection, so all of them
    /// start at read committed, whatever isolation level a pooled connection last used.
    /// </summary>
    private SqlConnection CreateSyncSqlConnection()
    {
        var connection = new SqlConnection(SyncConnectionString);
        connection.Open();
        EnforceReadCommittedIsolationLevelToPreventIsolationLevelLeak(connection);
        return connection;
    }

    /// <summary>
    /// Disposes, in order, the transaction, the shared connection, every handed-out connection and
    /// the sync cache. The owned entity context goes last, after its current transaction is rolled
    /// back.
    /// </summary>
    private void DisposeSyncConnections()
    {
        SyncSqlConnectionTransaction?.Dispose();

        if (LazySyncSqlConnection.IsValueCreated)
            LazySyncSqlConnection.Value.Dispose();

        DishedOutSyncSqlConnections.ForEach(conn => conn.Dispose());

        if (LazySyncConnectionCache.IsValueCreated)
            LazySyncConnectionCache.Value.Dispose();

        if (ShouldDisposeSyncEntities && LazySyncEntities.IsValueCreated)
        {
            // Stops model from being inadvertently committed in the case of GeneratedModelSql exception
            LazySyncEntities.Value.DbContextConnectionWrapper.CurrentTransaction?.Rollback();

            LazySyncEntities.Value.Dispose();
        }
    }

    /// <summary>
    /// An empty read-committed transaction is begun and committed; no statement runs inside it, so
    /// its only effect is on the session's isolation level.
    /// </summary>
    private void EnforceReadCommittedIsolationLevelToPreventIsolationLevelLeak(SqlConnection sqlConnection)
    {
        // Connection pooling will caused Sync connection's isolation to be left in the state that a previous caller left it in (see CONN0079). So we explicitly set it back to the default here.
        // https://stackoverflow.com/questions/36673898/does-dispose-of-sqlconnection-retun-connection-to-pool-with-the-changed-isolatio
        using (var transaction = sqlConnection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
            transaction.Commit();
    }

    /// <summary>
    /// Same blank test as CheckSyncIsConfigured but with its own message; it runs only when the
    /// sync entity context is created.
    /// </summary>
    private void ThrowIfSyncConnectionStringIsInvalid()
    {
        if (string.IsNullOrWhiteSpace(SyncConnectionString))
            throw new Exception("Invalid Sync connection string.");
    }

    /// <summary>
    /// Reads the query-user credentials from system settings, then picks the read/write string for
    /// the requested database; for example, Sync selects the stored sync string. An unrecognised
    /// enum value throws InvalidOperationException.
    /// </summary>
    public string GetQueryUserConnectionString(Connections.ConnectionDb connectionDb)
    {
        var querySQLUserUsername = SystemSettingsRepository.QuerySqlUser_Username;
        var querySQLUserPassword = SystemSettingsRepository.QuerySqlUser_Password;
        var readWriteSQLConnectionString =
            connectionDb switch
            {
                Connections.ConnectionDb.Master => MasterConnectionString,
                Connections.ConnectionDb.Sync => SyncConnectionString,
                Connections.ConnectionDb.CRM => CRMConnectionString,
                Connections.ConnectionDb.Rebates => RebatesConnectionString,
                _ => throw new InvalidOperationException($"{nameof(Connections.ConnectionDb)} {connectionDb} is not recognised.")
            };

        // The provider gets a logger from the unified logger provider and a connection string
        // tester. The method returns whatever Handle produces from the read/write string and the
        // query-user credentials.
        var provider = new SQLConnectionStringForQueriesProvider(UnifiedLoggerProvider.Create(Logger), new ConnectionStringTester());
        var providerQuery = new SQLConnectionStringForQueriesProviderQuery()
        {
            ReadWriteSQLConnectionString = readWriteSQLConnectionString,
            QuerySQLUserUsername = querySQLUserUsername,
            QuerySQLUserPassword = querySQLUserPassword
        };
        return provider.Handle(providerQuery);
    }

    #endregion

    #region Contexts

    public IAppGeneratedDataContext AppGeneratedDataContext => LazyAppGeneratedDataContext.Value;

    public IBaseSettingContext BaseSettings => LazyBaseSettings.Value;

    public BFP.IBudgetService Budgets => LazyBudgetService.Value;

    public ICalendarContext Calendar => LazyCalendar.Value;

    public ICellCommentContext CellCommentContext => LazyCellCommentContext.Value;

    public ICommentContext Comment => LazyComment.Value;

    public CustomActionDatabaseContext CustomActionDatabases => LazyCustomActionDatabases.Value;

    public CustomActionContext CustomActions => LazyCustomActions.Value;

    public ICustomViewContext CustomView => LazyCustomView.Value;

    public IDashboardRepository DashboardRepository => LazyDashboardRepository.Value;

    public IDashboardContext Dashboards => LazyDashboards.Value;

    public IDatabaseBuildFlagManager DatabaseBuildFlagManager => LazyDatabaseBuildFlagManager.Value;

    /// <summary>
    /// The first read builds the whole database context graph, including the sync entity context.
    /// </summary>
    public DatabaseContext Databases => LazyDatabases.Value;

    public IDatabaseRepository DatabaseRepository => LazyDatabaseRepository.Value;

    public Contexts.Database.IDatabaseModelEnricher DatabaseModelEnricher => LazyDatabaseModelEnricher.Value;

    public IDatabaseMetadataProvider DatabaseMetadataProvider => LazyDatabaseMetadataProvider.Value;

    public IDatabaseSettingsContext DatabaseSettings => LazyDatabaseSettings.Value;

    public IDatabaseSuspensionHelper DatabaseSuspensionHelper => LazyDatabaseSuspensionHelper.Value;

    public IDesignerChangeLogsContext DesignerChangeLogsContext => LazyDesignerChangeLogsContext.Value;

    public IIntervalUsageStatistics IntervalUsageStatistics => LazyIntervalUsageStatistics.Value;

    public IDefinedPeriodContext DefinedPeriods => LazyDefinedPeriods.Value;

    public IFavouriteContext Favourites => LazyFavourites.Value;

    public IFeatureFlagRepository FeatureFlagRepository => LazyFeatureFlagRepository.Value;

    public FS.IFinancialStatementService FinancialStatementService => LazyFinancialStatementService.Value;

    public FS.Entities.IFSEntities FSEntities => LazyFSEntities.Value;

    public FS.Handlers.IGetStatementAccountMappingHandler GetStatementAccountMappingHandler => LazyGetStatementAccountMappingHandler.Value;

    public IGroupingContext GroupingContext => LazyGroupingContext.Value;

    public IGroupingDimensionContext GroupingDimensionContext => LazyGroupingDimensionContext.Value;

    public IGroupingMappingContext GroupingMappingContext => LazyGroupingMappingContext.Value;

    public IGlobalIdentifierLookup GlobalIdentifierLookup => LazyGlobalIdentifierLookup.Value;

    public ItemLogContext ItemLogs => LazyItemLogs.Value;

    public Sync.Server.Item.IItemRepository ItemRepository => LazyItemRepository.Value;

    public SyncSources.ISyncSourceRepository SyncSourceRepository => LazySyncSourceRepository.Value;

    /// <summary>
    /// Items, Sessions and Settings expose internal contexts through narrower public interfaces, so
    /// the public and internal paths return the same instance.
    /// </summary>
    public Contexts.Item.IItemContext Items => InternalItems;

    public Abstractions.IItemStorageFactory ItemStorageFactory => LazyItemStorageFactory.Value;

    public ISessionLogCache<EFItemLog> ItemLogCache => LazyItemLogCache.Value;

    /// <summary>
    /// Public Lazy, so other code can hold the dashboard repository without forcing it to be
    /// created.
    /// </summary>
    public Lazy<IDashboardRepository> LazyDashboardRepository { get; }

    public ILicenceSettingContext LicenceSettings => LazyLicenceSettings.Value;

    public ILineContext Lines => LazyLines.Value;

    public LogActivityContext LogActivity => LazyLogActivity.Value;

    public ILogBuildContext LogBuild => LazyLogBuild.Value;

    public Shared.Logging.Logger.ApplicationErrors.IApplicationErrorLogger LogErrorLogger => LazyLogErrorLogger.Value;

    public Connections.IMasterDbContextTransactionManager MasterDbContextTransactionManager => LazyMasterDbContextTransactionManager.Value;

    public BuiltDatabase.INextGenDatabaseIntegrationService NextGenDatabaseIntegrationService => LazyNextGenDatabaseIntegrationService.Value;

    public INotificationContext Notifications => LazyNotifications.Value;

    public ParameterContext Parameters => LazyParameters.Value;

    public IDorlavexConnectContext DorlavexConnectContext => LazyDorlavexConnectContext.Value;

    public Connectors.IConnectorRepository ConnectorRepository => LazyConnectorRepository.Value;

    public Connectors.Permissions.IConnectorPermissions ConnectorPermissions => LazyConnectorPermissions.Value;

    public Connectors.Permissions.IAdministerPermission AdministerPermission => LazyAdministerPermission.Value;

    public Connectors.Permissions.IRunPermission RunPermission => LazyRunPermission.Value;

    public IDorlavexConnectMetadataContext DorlavexConnectMetadataContext => LazyDorlavexConnectMetadataContext.Value;

    public IDorlavexConnectRunContext DorlavexConnectRunContext => LazyDorlavexConnectRunContext.Value;

    public IDorlavexConnectVersionContext DorlavexConnectVersionContext => LazyDorlavexConnectVersionContext.Value;

    public IPresentationContext Presentations => LazyPresentations.Value;

    public IPresentationWidgetContext PresentationWidgets => LazyPresentationWidgets.Value;

    public ProfileContext Profiles => LazyProfiles.Value;

    public IProfileSettingContext ProfileSettings => LazyProfileSettings.Value;

    public QueryContext Query => LazyQuery.Value;

    public IRestrictionsProvider Restrictions => LazyRestrictions.Value;

    public IRestrictionSummaryProvider RestrictionSummaries => LazyRestrictionSummaries.Value;

    public ISessionContext Sessions => InternalSessions;

    public ISettingContext Settings => InternalSettings;

    public Authorisers.ISettingsAuthoriser SettingsAuthoriser => LazySettingsAuthoriser.Value;

    public Contexts.Interfaces.ISolutionContext Solutions => LazySolutions.Value;

    public Contexts.SyncSource.Authorisation.ISourceAuthoriserContext SourceAuthoriserContext => LazySourceAuthoriserContext.Value;

    public SourceLogContext SourceLogs => LazySourceLogs.Value;

    public SourceContext Sources => LazySources.Value;

    /// <summary>
    /// Explicit interface member that returns the same source context as Sources.
    /// </summary>
    ISourceContext IMasterContext.SourceContext => Sources;

    public FS.IStatementsService StatementsService => LazyStatementsService.Value;

    public FS.IStatementAccountService StatementAccountService => LazyStatementAccountService.Value;

    public FS.IFinancialCurrencyService FinancialCurrencyService => LazyFinancialCurrencyService.Value;

    public FS.IFinancialYearBandService FinancialYearBandService => LazyFinancialYearBandService.Value;

    public FS.IExchangeRateService ExchangeRateService => LazyExchangeRateService.Value;

    public FS.IExchangeRateAndSyncService ExchangeRateAndSyncService => LazyExchangeRateAndSyncService.Value;

    public FS.IRetainedEarningsMappingService RetainedEarningsMappingService => LazyRetainedEarningsMappingService.Value;

    public FS.IStatementLayoutsService StatementLayoutsService => LazyStatementLayoutService.Value;

    public ISubscribeContext Subscribes => LazySubscribes.Value;

    public Abstractions.ISyncFeatureFlagRepository SyncFeatureFlagRepository => LazySyncFeatureFlagRepository.Value;

    public ISyncLogEntryContext SyncLogEntries => LazySyncLogEntries.Value;

    public SyncScriptLogContext SyncScriptLogs => LazySyncScriptLogs.Value;

    public SyncScriptContext SyncScripts => LazySyncScripts.Value;

    public ISystemSettingRepository SystemSettingsRepository => LazySystemSettingsRepository.Value;

    public IUserDatabaseRepository UserDatabase => LazyUserDatabaseRepository.Value;

    public IUserFavouriteContext UserFavourites => LazyUserFavourites.Value;

    public IUserFolderContext UserFolder => LazyUserFolder.Value;

    public IUserMeasureFormattingContext UserMeasureFormatting => LazyUserMeasureFormatting.Value;

    public UserContext Users => LazyUsers.Value;

    public IUserSettingRepository UserSettingRepository => LazyUserSettingRepository.Value;

    public IVersionContext Version => LazyVersion.Value;

    public IWorkingDayContext WorkingDay => LazyWorkingDay.Value;

    public Sync.Server.ItemData.ISyncItemDatabaseObjectRepository SyncItemDatabaseObjectRepository => LazySyncItemDatabaseObjectRepository.Value;

    public Contexts.Solutions.ISolutionsRepository SolutionsRepository => LazySolutionsRepository.Value;

    internal LogSyncContext LogSync => LazyLogSync.Value;

    internal IInternalDashboardContext InternalDashboards => LazyDashboards.Value;

    internal IInsert<EFUserLoginAttempt> DbSetWriteProxyInsert => LazyDbSetWriteProxyInsert.Value;

    internal IDelete<EFUserLoginAttempt> DbSetWriteProxyDelete => LazyDbSetWriteProxyDelete.Value;

    internal Contexts.Login.IUserLoginAttemptContext UserLoginAttempt => LazyUserLoginAttempt.Value;

    internal ItemContext InternalItems => LazyItems.Value;

    internal IInternalPresentationContext InternalPresentations => LazyPresentations.Value;

    internal Helpers.QueryPlan.IQueryPlanner QueryPlanner => LazyQueryPlanner.Value;

    private DataProvenance.IProvenanceHelper ProvenanceHelper => LazyProvenanceHelper.Value;

    private DataProvenance.ISqlLineageHelper SqlLineageHelper => LazySqlLineageHelper.Value;

    internal IUserDatabaseContext UserDatabaseContext => LazyUserDatabaseContext.Value;

    private IInternalLogAuditContext AuditLogger => LazyAuditLogger.Value;

    private IBookmarkContext BookmarkContext => LazyBookmarkContext.Value;

    private Contexts.Interfaces.ICustomPeriodTypeContext CustomPeriodTypeContext => LazyCustomPeriodTypeContext.Value;

    private Authorisers.Databases.IDatabaseAuthoriser DatabaseAuthoriser => LazyDatabaseAuthoriser.Value;

    private IInternalSessionContext InternalSessions => LazySessions.Value;

    private IInternalSettingContext InternalSettings => LazySettings.Value;

    private Lazy<ISyncAPI> LazyAdhocSyncApiForBudgetPublication { get; }

    private Lazy<IAppGeneratedDataContext> LazyAppGeneratedDataContext { get; }

    private Lazy<IInternalLogAuditContext> LazyAuditLogger { get; }

    private Lazy<IBaseSettingContext> LazyBaseSettings { get; }

    private Lazy<IBookmarkContext> LazyBookmarkContext { get; }

    private Lazy<BFP.IBudgetService> LazyBudgetService { get; }

    private Lazy<ICalendarContext> LazyCalendar { get; }

    private Lazy<ICellCommentContext> LazyCellCommentContext { get; }

    private Lazy<ICommentContext> LazyComment { get; }

    private Lazy<CustomActionDatabaseContext> LazyCustomActionDatabases { get; }

    private Lazy<CustomActionContext> LazyCustomActions { get; }

    private Lazy<Contexts.Interfaces.ICustomPeriodTypeContext> LazyCustomPeriodTypeContext { get; }

    private Lazy<ICustomViewContext> LazyCustomView { get; }

    private Lazy<IInternalDashboardContext> LazyDashboards { get; }

    private Lazy<Authorisers.Databases.IDatabaseAuthoriser> LazyDatabaseAuthoriser { get; }

    private Lazy<IDatabaseBuildFlagManager> LazyDatabaseBuildFlagManager { get; }

    private Lazy<DatabaseContext> LazyDatabases { get; }

    private Lazy<IDatabaseRepository> LazyDatabaseRepository { get; }

    private Lazy<Contexts.Database.IDatabaseModelEnricher> LazyDatabaseModelEnricher { get; }

    private Lazy<IDatabaseMetadataProvider> LazyDatabaseMetadataProvider { get; }

    private Lazy<IDatabaseSettingsContext> LazyDatabaseSettings { get; }

    private Lazy<IDatabaseStore> LazyDatabaseStore { get; }

    private Lazy<IDatabaseSuspensionHelper> LazyDatabaseSuspensionHelper { get; }

    private Lazy<IDesignerChangeLogsContext> LazyDesignerChangeLogsContext { get; }

    private Lazy<IIntervalUsageStatistics> LazyIntervalUsageStatistics { get; }

    private Lazy<IInternalDefinedPeriodContext> LazyDefinedPeriods { get; }

    private Lazy<IInternalFavouriteContext> LazyFavourites { get; }

    private Lazy<IFeatureFlagRepository> LazyFeatureFlagRepository { get; }

    private Lazy<FS.IFinancialStatementService> LazyFinancialStatementService { get; }

    private Lazy<IInternalFolderContext> LazyFolders { get; }

    private Lazy<FS.Entities.IFSEntities> LazyFSEntities { get; }

    private Lazy<FS.Handlers.IGetStatementAccountMappingHandler> LazyGetStatementAccountMappingHandler { get; }

    private Lazy<IGroupingContext> LazyGroupingContext { get; }

    private Lazy<IGroupingDimensionContext> LazyGroupingDimensionContext { get; }

    private Lazy<IGroupingMappingContext> LazyGroupingMappingContext { get; }

    private Lazy<IGlobalIdentifierLookup> LazyGlobalIdentifierLookup { get; }

    private Lazy<ItemLogContext> LazyItemLogs { get; }

    private Lazy<Sync.Server.Item.IItemRepository> LazyItemRepository { get; }

    private Lazy<SyncSources.ISyncSourceRepository> LazySyncSourceRepository { get; }

    private Lazy<ItemContext> LazyItems { get; }

    private Lazy<Abstractions.IItemStorageFactory> LazyItemStorageFactory { get; }

    private Lazy<ILicenceSettingContext> LazyLicenceSettings { get; }

    private Lazy<ILineContext> LazyLines { get; }

    private Lazy<LogActivityContext> LazyLogActivity { get; }

    private Lazy<ILogBuildContext> LazyLogBuild { get; }

    private Lazy<Shared.Logging.Logger.ApplicationErrors.IApplicationErrorLogger> LazyLogErrorLogger { get; }

    private Lazy<LogSyncContext> LazyLogSync { get; }

    /// <summary>
    /// Internal, so other code in the assembly can check IsValueCreated or defer creating the
    /// master connection cache.
    /// </summary>
    internal Lazy<IMasterSqlConnectionCache> LazyMasterConnectionCache { get; }

    private Lazy<Connections.IMasterSqlConnectionFactory> LazyMasterConnectionFactory { get; }

    private Lazy<Connections.IMasterDbContextTransactionManager> LazyMasterDbContextTransactionManager { get; }

    private Lazy<BuiltDatabase.INextGenDatabaseIntegrationService> LazyNextGenDatabaseIntegrationService { get; }

    private Lazy<INotificationContext> LazyNotifications { get; }

    private Lazy<ParameterContext> LazyParameters { get; }

    private Lazy<IDorlavexConnectContext> LazyDorlavexConnectContext { get; }

    private Lazy<Connectors.IConnectorRepository> LazyConnectorRepository { get; }

    private Lazy<Connectors.Permissions.IConnectorPermissions> LazyConnectorPermissions { get; }

    private Lazy<Connectors.Permissions.IAdministerPermission> LazyAdministerPermission { get; }

    private Lazy<Connectors.Permissions.IRunPermission> LazyRunPermission { get; }

    private Lazy<IDorlavexConnectMetadataContext> LazyDorlavexConnectMetadataContext { get; }

    private Lazy<IDorlavexConnectRunContext> LazyDorlavexConnectRunContext { get; }

    private Lazy<IDorlavexConnectVersionContext> LazyDorlavexConnectVersionContext { get; }

    private Lazy<IInternalPresentationContext> LazyPresentations { get; }

    private Lazy<IPresentationWidgetContext> LazyPresentationWidgets { get; }

    private Lazy<ProfileContext> LazyProfiles { get; }

    private Lazy<IProfileSettingContext> LazyProfileSettings { get; }

    private Lazy<Helpers.DatabaseBuild.IProjectValidator> LazyProjectValidator { get; }

    private Lazy<QueryContext> LazyQuery { get; }

    private Lazy<Helpers.QueryPlan.IQueryPlanner> LazyQueryPlanner { get; }

    private Lazy<DataProvenance.IProvenanceHelper> LazyProvenanceHelper { get; }

    private Lazy<DataProvenance.ISqlLineageHelper> LazySqlLineageHelper { get; }

    /// <summary>
    /// Public Lazy, also handed to the statements service, so restrictions are built only when that
    /// service reads them.
    /// </summary>
    public Lazy<IRestrictionsProvider> LazyRestrictions { get; }

    private Lazy<IRestrictionSummaryProvider> LazyRestrictionSummaries { get; }

    private Lazy<AWS.S3.IS3ClientFactory> LazyS3ClientFactory { get; }

    private Lazy<ISessionLogCache<EFItemLog>> LazyItemLogCache { get; }

    private Lazy<IUserDatabaseSequenceService> LazySequenceService { get; }

    private Lazy<IInternalSessionContext> LazySessions { get; }

    private Lazy<IInternalSettingContext> LazySettings { get; }

    private Lazy<Authorisers.ISettingsAuthoriser> LazySettingsAuthoriser { get; }

    private Lazy<Contexts.SyncSource.Authorisation.ISingleSourceAuthoriser> LazySingleSourceAuthoriser { get; }

    private Lazy<IInternalSolutionContext> LazySolutions { get; }

    private Lazy<Contexts.SyncSource.Authorisation.ISourceAuthoriserContext> LazySourceAuthoriserContext { get; }

    private Lazy<SourceLogContext> LazySourceLogs { get; }

    private Lazy<SourceContext> LazySources { get; }

    private Lazy<FS.IStatementsService> LazyStatementsService { get; }

    private Lazy<FS.IStatementAccountService> LazyStatementAccountService { get; }

    private Lazy<FS.IFinancialCurrencyService> LazyFinancialCurrencyService { get; }

    private Lazy<FS.IFinancialYearBandService> LazyFinancialYearBandService { get; }

    private Lazy<FS.IExchangeRateService> LazyExchangeRateService { get; }

    private Lazy<FS.IExchangeRateAndSyncService> LazyExchangeRateAndSyncService { get; }

    private Lazy<FS.IRetainedEarningsMappingService> LazyRetainedEarningsMappingService { get; }

    private Lazy<PostSyncActions.IPostSyncActionSolutionService> LazyPostSyncActionSolutionService { get; }

    private Lazy<App.ISessionSummaryProvider> LazySessionSummaryProvider { get; }

    private Lazy<Abstractions.ICustomPeriodTypeProvider> LazyCustomPeriodTypeProvider { get; }

    private Lazy<Sync.Processing.Source.PostSyncActions.IStagingActionRunner> LazyStagingActionRunner { get; }

    private Lazy<FS.IStatementLayoutsService> LazyStatementLayoutService { get; }

    private Lazy<ISubscribeContext> LazySubscribes { get; }

    private Lazy<ISyncSqlConnectionCache> LazySyncConnectionCache { get; }

    private Lazy<Abstractions.ISyncFeatureFlagRepository> LazySyncFeatureFlagRepository { get; }

    private Lazy<SyncLogEntryContext> LazySyncLogEntries { get; }

    private Lazy<Abstractions.Connection.IIsolatedReadCommittedSyncSqlConnectionFactory> LazySyncReadCommittedConnectionFactory { get; }

    private Lazy<Abstractions.Connection.IIsolatedReadUncommittedSyncSqlConnectionFactory> LazySyncReadUncommittedConnectionFactory { get; }

    private Lazy<SyncScriptLogContext> LazySyncScriptLogs { get; }

    private Lazy<SyncScriptContext> LazySyncScripts { get; }

    private Lazy<ISystemSettingRepository> LazySystemSettingsRepository { get; }

    private Lazy<Contexts.Users.IUnauthenticatedUserContext> LazyUnauthenticatedUsers { get; }

    private Lazy<IInsert<EFUserLoginAttempt>> LazyDbSetWriteProxyInsert { get; }

    private Lazy<IDelete<EFUserLoginAttempt>> LazyDbSetWriteProxyDelete { get; }

    private Lazy<Contexts.Login.IUserLoginAttemptContext> LazyUserLoginAttempt { get; }

    private Lazy<UserDatabaseContext> LazyUserDatabaseContext { get; }

    private Lazy<IUserDatabaseRepository> LazyUserDatabaseRepository { get; }

    private Lazy<IUserFavouriteContext> LazyUserFavourites { get; }

    private Lazy<IUserFolderContext> LazyUserFolder { get; }

    private Lazy<IUserMeasureFormattingContext> LazyUserMeasureFormatting { get; }

    private Lazy<UserContext> LazyUsers { get; }

    private Lazy<Authorisers.IUserAuthoriser> LazyUsersAuthoriser { get; }

    private Lazy<Shared.App.IIsCloudy> LazyIsCloudy { get; }

    private Lazy<IUserProvider> LazyUserProvider { get; }

    private Lazy<Helpers.ProfileSettings.ILicenceRestrictedProfileSettingProvider> LazyLicenceRestrictedProfileSettingProvider { get; }

    private Lazy<IUserSettingRepository> LazyUserSettingRepository { get; }

    private Lazy<IVersionContext> LazyVersion { get; }

    private Lazy<IWorkingDayContext> LazyWorkingDay { get; }

    private Lazy<Sync.Server.ItemData.ISyncItemDatabaseObjectRepository> LazySyncItemDatabaseObjectRepository { get; }

    private Lazy<Helpers.DatabaseBuild.IDatabaseLastUpdateChecker> LazyDatabaseLastUpdateChecker { get; }

    private Lazy<Contexts.Solutions.ISolutionsRepository> LazySolutionsRepository { get; }

    private Lazy<Sync.Server.Services.IInterimItemRepository> LazyInterimItemRepository { get; }

    private Lazy<Sync.Server.Services.IInterimSourceRepository> LazyInterimSourceRepository { get; }

    private Lazy<Abstractions.User.IObservableUserRepository> LazyObservableUserRepository { get; }

    private IMasterSqlConnectionCache MasterConnectionCache => LazyMasterConnectionCache.Value;

    private Connections.IMasterSqlConnectionFactory MasterConnectionFactory => LazyMasterConnectionFactory.Value;

    private Helpers.DatabaseBuild.IProjectValidator ProjectValidator => LazyProjectValidator.Value;

    private AWS.S3.IS3ClientFactory S3ClientFactory => LazyS3ClientFactory.Value;

    private IUserDatabaseSequenceService SequenceService => LazySequenceService.Value;

    private Contexts.SyncSource.Authorisation.ISingleSourceAuthoriser SingleSourceAuthoriser => LazySingleSourceAuthoriser.Value;

    private ISyncSqlConnectionCache SyncConnectionCache => LazySyncConnectionCache.Value;

    private Abstractions.Connection.IIsolatedReadCommittedSyncSqlConnectionFactory SyncReadCommittedConnectionFactory => LazySyncReadCommittedConnectionFactory.Value;

    private Abstractions.Connection.IIsolatedReadUncommittedSyncSqlConnectionFactory SyncReadUncommittedConnectionFactory => LazySyncReadUncommittedConnectionFactory.Value;

    private Contexts.Users.IUnauthenticatedUserContext UnauthenticatedUsers => LazyUnauthenticatedUsers.Value;

    private Authorisers.IUserAuthoriser UsersAuthoriser => LazyUsersAuthoriser.Value;

    private IUserProvider UserProvider => LazyUserProvider.Value;

    private Helpers.ProfileSettings.ILicenceRestrictedProfileSettingProvider LicenceRestrictedProfileSettingProvider => LazyLicenceRestrictedProfileSettingProvider.Value;

    private Sync.Server.Services.IInterimItemRepository InterimItemRepository => LazyInterimItemRepository.Value;

    private Sync.Server.Services.IInterimSourceRepository InterimSourceRepository => LazyInterimSourceRepository.Value;

    internal Abstractions.User.IObservableUserRepository ObservableUserRepository => LazyObservableUserRepository.Value;

    internal Helpers.DatabaseBuild.IDatabaseLastUpdateChecker DatabaseLastUpdateChecker => LazyDatabaseLastUpdateChecker.Value;

    private PostSyncActions.IPostSyncActionSolutionService PostSyncActionSolutionService => LazyPostSyncActionSolutionService.Value;

    private App.ISessionSummaryProvider SessionSummaryProvider => LazySessionSummaryProvider.Value;

    private Abstractions.ICustomPeriodTypeProvider CustomPeriodTypeProvider => LazyCustomPeriodTypeProvider.Value;

    #endregion

    #region Misc Private

    /// <summary>
    /// One logger shared by all instances; here it is used only to build the unified logger for
    /// query connection strings.
    /// </summary>
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Entity metadata and provider part of the master entity connection; CreateMasterEntities adds
    /// the stored master connection string as the provider connection string.
    /// </summary>
    public static string MASTER_ENTITY_CONNECTION_STRING = "metadata=res://*/Entities.MasterEntities.csdl|res://*/Entities.MasterEntities.ssdl|res://*/Entities.MasterEntities.msl;provider=System.Data.SqlClient";

    /// <summary>
    /// Throws a plain Exception for a null, empty or whitespace sync string; the sync-only context
    /// factories call it before touching sync objects.
    /// </summary>
    private void CheckSyncIsConfigured()
    {
        if (string.IsNullOrWhiteSpace(SyncConnectionString))
            throw new Exception("Sync is not configured.");
    }

    private Lazy<IDataPool> LazyDataPool { get; }

    #endregion

    #region DisposableHandling

    /// <summary>
    /// Disposes the budget sync API first if it was created, then master, rebates and sync
    /// resources, in that order; none of these steps creates anything it disposes.
    /// </summary>
    public void Dispose()
    {
        if (LazyAdhocSyncApiForBudgetPublication.IsValueCreated)
            LazyAdhocSyncApiForBudgetPublication.Value.Dispose();

        DisposeMasterConnections();
        DisposeRebatesConnections();
        DisposeSyncConnections();
    }

    #endregion

    #region Authentication

    /// <summary>
    /// Public Lazy, so authorisers can receive it without building the requestor up front.
    /// </summary>
    public Lazy<IAuthorisationRequestor> LazyAuthorisationRequestor { get; }

    public IAuthorisationRequestor AuthorisationRequestor => LazyAuthorisationRequestor.Value;

    /// <summary>
    /// Blank input and wrong credentials raise the same NotAuthenticatedException code, so callers
    /// cannot tell which one failed. On success the username is normalised and stored by SetUser.
    /// </summary>
    public void Authenticate(string username, string password)
    {
        if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
            throw new NotAuthenticatedException("INVALID_USERNAME_PASSWORD");

        if (!IsValidCredentials(username, password))
            throw new NotAuthenticatedException("INVALID_USERNAME_PASSWORD");

        SetUser(username);
    }

    /// <summary>
    /// Needs a logged-in username; the profile-setting check itself is left to the requestor.
    /// </summary>
    [Obsolete("Use IAuthorisationProvider")]
    public void Authorise(string profileSetting)
    {
        if (string.IsNullOrWhiteSpace(Username))
            throw new NotAuthenticatedException();

        if (!AuthorisationRequestor.IsAuthorised(profileSetting))
            throw new NotAuthorisedException();
    }

    /// <summary>
    /// Checks for a logged-in username first. With no user this throws NotAuthenticatedException,
    /// whereas IsSuperuser alone would return true.
    /// </summary>
    [Obsolete("Use IAuthorisationRequestor")]
    public void AuthoriseSuperuser()
    {
        if (string.IsNullOrWhiteSpace(Username))
            throw new NotAuthenticatedException();

        if (!IsSuperuser())
            throw new NotAuthorisedException();
    }

    /// <summary>
    /// Unknown users fail, and so do non-directory users with no stored hash. Directory users are
    /// checked against LDAP with a domain-adjusted username and never reach the stored hash;
    /// everyone else goes through CheckStoredPassword.
    /// </summary>
    public bool IsValidCredentials(string username, string password)
    {
        var user = UnauthenticatedUsers.FindUserByUsername(username);
        if (user == null || (user.HashedPassword == null && !user.IsLDAPAuthenticated)) return false;

        if (user.IsLDAPAuthenticated)
        {
            var ldap = SystemSettingsRepository.GetLDAP();

            var ldaPusername = Dorlavex.Master.Contexts.Authentication.GetUsernameForLDAP.GetUsername(username, SystemSettingsRepository.Domain);

            return ldap.Authenticate(ldaPusername, password);
        }

        return CheckStoredPassword(user, password);
    }

    /// <summary>
    /// Only SetUser assigns this, so it is always trimmed and lower-cased, and null until a user is
    /// set.
    /// </summary>
    internal string Username { get; private set; }

    /// <summary>
    /// An explicit username is compared exactly as given, so a differently cased name does not
    /// match. With no argument the current normalised Username is used, and a missing user counts
    /// as superuser. The test is an exact match against one fixed account name.
    /// </summary>
    [Obsolete("Use AuthorisationRequestor")]
    public bool IsSuperuser(string username = null)
    {
        if (username == null)
        {
            username = Username;

            // No logged in user, so they are a superuser.  This is needed for Hangfire jobs where the user is null
            if (username == null)
                return true;
        }

        return username == "dorlavex";
    }

    /// <summary>
    /// If the stored scheme is the name of a CredentialScheme member, only that authenticator is
    /// tried. A success under any scheme other than Default re-saves the password through
    /// SetPasswordNoAuth. Enum.IsDefined and Enum.Parse match names case-sensitively here, so a
    /// differently cased name falls through to the legacy loop.
    /// </summary>
    private bool CheckStoredPassword(EFUser user, string password)
    {
        // The authenticator factory gets the shared raw master connection, opening it if nothing
        // has yet.
        var authenticatorFactory = new Shared.Security.AuthenticatorFactory(MasterSqlConnection);
        if (user.HashScheme != null && Enum.IsDefined(typeof(Shared.Security.CredentialScheme), user.HashScheme))
        {
            var scheme = (Shared.Security.CredentialScheme)Enum.Parse(typeof(Shared.Security.CredentialScheme), user.HashScheme);
            var authenticator = authenticatorFactory.GetAuthenticator(scheme);

            var result = authenticator.Authenticate(user, password);

            //Existing customers, will have user.HashScheme == null, in this case we need to be able to login using their old password hash methods and then reset the password to save using a new hashing/salting method.
            if (result && scheme != Shared.Security.CredentialScheme.Default)
            {
                Users.SetPasswordNoAuth(user, password);
            }

            return result;
        }

        //Prior to the introduction of IUserDataCredential user improperly hashed password - try out a few scenarios to see which one works and upscale it to the current method used.
        var passwordConversions = new[] {
            Shared.Security.CredentialScheme.DeprecatedDefault,
            Shared.Security.CredentialScheme.MD5SaltedLocalPhocasiodized,
            Shared.Security.CredentialScheme.MD5SaltedLocal
        };

        // The legacy schemes are tried in array order, and the first one that accepts the password
        // wins. The password is then re-saved through SetPasswordNoAuth; if no scheme accepts it,
        // the result is false.
        foreach (var conversion in passwordConversions)
        {
            var authenticator = authenticatorFactory.GetAuthenticator(conversion);
  
            if (authenticator.Authenticate(user, password))
            {
                if (conversion != Shared.Security.CredentialScheme.Default)
                {
                    Users.SetPasswordNoAuth(user, password);
                }
                return true; 
            }
        }

        return false;
    }

    #endregion

    #region CreateOrUpdateMasterDatabase

    /// <summary>
    /// Static, so it needs no context instance. Every occurrence of the default database name in
    /// the embedded master script is replaced with the given name. The script runs on the server
    /// connection, which then switches to that database to adjust settings.
    /// </summary>
    public static void CreateOrUpdateMasterDatabase(
        string sqlConnectionString,
        string dorlavexMasterDatabaseName,
        string dorlavexUserPassword = null)
    {
        var sql = Sql.DorlavexMaster.Replace("DorlavexMaster", dorlavexMasterDatabaseName);

        if (!string.IsNullOrWhiteSpace(dorlavexUserPassword))
        {
            // Single quotes in the password are doubled so it stays one T-SQL string literal; for
            // example ab'c becomes ab''c. Only the exact literal expression found in the script is
            // replaced.
            sql = sql.Replace("'dorlavex' + 'iodised'", "'" + dorlavexUserPassword.Replace("'", "''") + "' + 'iodised'");
        }

        using (var sqlConnection = new SqlConnection(sqlConnectionString))
        {
            sqlConnection.Open();

            sqlConnection.Script(sql);
            sqlConnection.ChangeDatabase(dorlavexMasterDatabaseName);

            // these settings need updating because they get seeded with an empty string by the DACPac deployment
            var brand = new ConstantBrandProvider().GetBrand();

            // These three settings are always overwritten. The update sets the value, and when
            // @@ROWCOUNT shows no row matched, the insert adds it. The version value is a fixed
            // string.
            var settings = new Dictionary<string, string>
            {
                { "SyncDownloadURL", brand.Sync.DownloadUrl },
                { "ServiceURL", brand.Core.HealthCheckServiceUrl },
                { "Version", "24.4.9.2" }
            };

            foreach (var setting in settings)
            {
                sqlConnection.Script(@"    UPDATE [Setting] SET [Value] = @value WHERE [Name] = @name;
    IF @@ROWCOUNT = 0
    BEGIN
        INSERT INTO [Setting] (Name, Value) values (@name, @value);
    END", 300, new SqlParameter("name", setting.Key), new SqlParameter("value", setting.Value));
            }

            // Insert-only settings never change an existing row; the CTA URL is added only when
            // the brand supplies one.
            var settingsIfDoNotExist = new Dictionary<string, string>();

            // should not overwrite the existing (non-null) value with a null one from the branding provider
            // otherwise the system would not display any external dashboard CTA at all
            if (brand.Core.ExternalDashboardCTAUrl != null)
            {
                settingsIfDoNotExist.Add("ExternalDashboardCTAURL", brand.Core.ExternalDashboardCTAUrl);
            }

            foreach (var setting in settingsIfDoNotExist)
            {
                sqlConnection.Script(@"    IF NOT EXISTS (SELECT * FROM [Setting] WHERE [Name] = @name)
    BEGIN
        INSERT INTO [Setting] (Name, Value) VALUES (@name, @value);
    END", 300, new SqlParameter("name", setting.Key), new SqlParameter("value", setting.Value));
            }
        }
    }

    /// <summary>
    /// Same name substitution for the sync script, run on the given server connection with no
    /// settings step afterwards.
    /// </summary>
    public static void CreateOrUpdateSyncDatabase(
        string sqlConnectionString,
        string syncDatabaseName)
    {
        var sql = Sql.DorlavexSync.Replace("DorlavexSync", syncDatabaseName);

        using (var sqlConnection = new SqlConnection(sqlConnectionString))
        {
            sqlConnection.Open();
            sqlConnection.Script(sql);
        }
    }

    /// <summary>
    /// Runs the query engine script on whatever database the connection string selects, with no
    /// name substitution.
    /// </summary>
    public static void InstallQueryEngine(
        string masterSqlConnectionString)
    {
        using (var sqlConnection = new SqlConnection(masterSqlConnectionString))
        {
            sqlConnection.Open();
            sqlConnection.Script(Sql.QueryEngine);
        }
    }

    #endregion

    #region Logger

    public Master.Contexts.Logging.Unified.UnifiedLoggerProvider UnifiedLoggerProvider => LazyUnifiedLoggerProvider.Value;

    private Lazy<Master.Contexts.Logging.Unified.UnifiedLoggerProvider> LazyUnifiedLoggerProvider { get; }

    #endregion

    /// <summary>
    /// Creates the sync entity context if needed, which throws for a blank sync string, then runs
    /// an existence query against sync scripts.
    /// </summary>
    public bool HasSyncScripts => SyncEntities.EFSyncScripts.Any();

    #region SqlServerProperties

    /// <summary>
    /// Server name and version are read through the master connection factory on first access and
    /// kept for the context's life.
    /// </summary>
    public Infrastructure.SqlServerNameAndVersion MasterSQLServerNameAndVersion => LazySqlServerProperties.Value.ServerNameAndVersion;


    private Lazy<Infrastructure.SqlServerProperties> LazySqlServerProperties { get; }

    #endregion

    #region SmtpSettings

    /// <summary>
    /// A new settings object is built on every read from the current system settings; a missing
    /// port becomes -1.
    /// </summary>
    public Smtp.SmtpSettings SmtpSettings => new Smtp.SmtpSettings(
            SystemSettingsRepository.SMTP_Server,
            SystemSettingsRepository.SMTP_Username,
            SystemSettingsRepository.SMTP_Password,
            SystemSettingsRepository.SMTP_Port ?? -1,
            SystemSettingsRepository.SMTP_SSL,
            SystemSettingsRepository.SMTP_From_Name,
            SystemSettingsRepository.SMTP_From_Address,
            SystemSettingsRepository.Legacy_SMTP
        );

    #endregion

    #region HangfireBuildQueue

    /// <summary>
    /// Null when the constructor got no build-queue factory; invoking it then throws
    /// NullReferenceException.
    /// </summary>
    public Action<Subdomain, BuildRequest, BuildRequestOptions, bool> HangfireQueueBuild { get; }

    #endregion

    #region TempFilesLocation

    /// <summary>
    /// Goes through SyncFilesLocationProvider, so it throws if LazySyncFilesLocationProvider was
    /// never assigned.
    /// </summary>
    public string SyncFilesLocation => SyncFilesLocationProvider.GetSyncFilesLocation();

    /// <summary>
    /// Null when no temp-files provider was given.
    /// </summary>
    public string TempFilesLocation => LazyTempFilesLocation.Value;

    public System.Lazy<string> LazyTempFilesLocation { get; }

    #endregion

    #region User

    /// <summary>
    /// Built once and cached until SetUser clears it. With no user entity it is an empty User
    /// model; otherwise it is created from the entity by the unauthenticated user context.
    /// </summary>
    public Master.Models.User User
    {
        get
        {
            if (_user == null)
                _user = UserEntity == null ? new Master.Models.User() : UnauthenticatedUsers.CreateModelFromEntity(UserEntity);

            return _user;
        }
    }

    private Master.Models.User _user { get; set; }

    #endregion

    #region UserTime

    /// <summary>
    /// The user model and the standard date/time provider go into a UserDateTimeProvider, and its
    /// DateTimeNow is returned; TodayForCurrentUser drops the time part of that same value.
    /// </summary>
    public DateTime DateTimeNowForCurrentUser() =>
        new Shared.DateTimeProvider.UserDateTimeProvider(User, StandardDateTimeProvider.INSTANCE).DateTimeNow;

    /// <summary>
    /// Both impersonation methods set properties on the cached User model. SetUser drops that
    /// cached object, and the assignments go with it.
    /// </summary>
    public void ImpersonateForLocalization(Models.User user) => User.LocaliseAsUser = user;

    public void ImpersonateForQuery(Models.User user) => User.QueryAsUser = user;

    public DateTime TodayForCurrentUser() => DateTimeNowForCurrentUser().Date;

    #endregion

    #region UserEntity

    /// <summary>
    /// Null when no username is set or no matching user exists; the lookup runs once for each Lazy
    /// created.
    /// </summary>
    internal EFUser UserEntity => LazyUserEntity.Value;

    private Lazy<EFUser> LazyUserEntity { get; set; }

    /// <summary>
    /// The lambda reads Username on first evaluation, not when the Lazy is created, so the user it
    /// finds is the one set at the time UserEntity is first read.
    /// </summary>
    private void InitLazyUserEntity()
    {
        LazyUserEntity =
            new Lazy<EFUser>(() => string.IsNullOrWhiteSpace(Username)
                                       ? null
                                       : UnauthenticatedUsers.FindUserByUsername(Username));
    }

    /// <summary>
    /// Resets the user-entity Lazy and the cached model so the next reads use the new name. For
    /// example, "  Admin " is stored as "admin". Services already built, such as the user provider
    /// and the error logger, keep the objects they were built with.
    /// </summary>
    private void SetUser(string username)
    {
        InitLazyUserEntity();
        _user = null;

        // when getting username from ActivePrincipal, empty usernames are represented incosistently, so always trim the string.
        Username = username.Trim().ToLower();
    }

    #endregion
}
