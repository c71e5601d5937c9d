/*
 * Supplies the services needed for real-time database updates and creates DatabaseBuilder
 * instances that target a named built database. CreateRealTimeDatabaseBuilder fills a build
 * request from the injected factories, repositories and settings, and opens a sync-factory
 * connection switched to the target database. It attaches that connection to the builder, prepares
 * the builder's connections and sets up its view strategy factory with a no-op logger. The item
 * context and repository are public so that update code can reach them.
 */
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Repositories;
using Dorlavex.Sync.Server.Item;
using Shared.App.Session;
using Shared.Sql.Connection;
using Shared.Time;
using System;

namespace Dorlavex.Master.RealTime;

class StreamDataBuildContext : IStreamDataBuildContext
{
    public StreamDataBuildContext(
        IInternalItemContext itemContext,
        IItemRepository itemRepository,
        ILogBuildContext logBuildContext,
        IFeatureFlagRepository featureFlagRepository,
        ISystemSettingRepository systemSettingsRepository,
        IOrganisationProvider organisationProvider,
        IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory,
        IMasterSqlConnectionFactory masterSqlConnectionFactory,
        ILicenceSettingContext licenseSettingsContext)
    {
        ItemContext = itemContext;
        ItemRepository = itemRepository;
        LogBuildContext = logBuildContext;
        FeatureFlagRepository = featureFlagRepository;
        SystemSettingsRepository = systemSettingsRepository;
        OrganisationProvider = organisationProvider;
        SyncSqlConnectionFactory = syncSqlConnectionFactory;
        MasterSqlConnectionFactory = masterSqlConnectionFactory;
        LicenseSettingsContext = licenseSettingsContext;
    }

    /// <summary>
    /// This is itemContext without the authentication and freeze restrictions, it's been used to mimic the actual context.
    /// </summary>
    public IInternalItemContext ItemContext { get; }

    /// <summary>
    /// Item repository with full power.
    /// </summary>
    public IItemRepository ItemRepository { get; }

    private ILogBuildContext LogBuildContext { get; }
    private ISystemSettingRepository SystemSettingsRepository { get; }
    private IFeatureFlagRepository FeatureFlagRepository { get; }
    private IOrganisationProvider OrganisationProvider { get; }
    private IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; }
    private IMasterSqlConnectionFactory MasterSqlConnectionFactory { get; }
    private ILicenceSettingContext LicenseSettingsContext { get; }

    /// <summary>
    /// Order matters here: the target connection is assigned to BuildDbConnection before
    /// PrepareConnections is called, and the view strategy factory is created last. The builder's
    /// timeout comes from Build_Sql_Timeout.
    /// </summary>
    public DatabaseBuilder CreateRealTimeDatabaseBuilder(string databaseName, bool isFinanceDatabase, Models.Project.Project project)
    {
        // Features depend on system settings, feature flags, the licence settings and whether the
        // organisation is cloud hosted.
        var databaseFeatures = new DatabaseFeatures(this.SystemSettingsRepository, this.FeatureFlagRepository, LicenseSettingsContext, OrganisationProvider.Organisation.IsCloud);

        var databaseBuilder = new DatabaseBuilder(
            new DatabaseBuildRequest
            {
                Project = project,
                BuildDatabaseName = databaseName,
                SyncSqlConnectionFactory = SyncSqlConnectionFactory,
                MasterSqlConnectionFactory = MasterSqlConnectionFactory,
                SyncItemContext = ItemContext,
                ItemRepository = ItemRepository,
                SqlCommandTimeout = SystemSettingsRepository.Build_Sql_Timeout,
                LogBuildContext = LogBuildContext,
                IsFinanceDatabase = isFinanceDatabase,
                DatabaseFeatures = databaseFeatures,
                Organisation = OrganisationProvider.Organisation,
                BuildInitiationTimeInSuperUserTz = DateTime.UtcNow
            },
            new SystemClock());


        var buildDbConnection = CreateNewDatabaseConnection(databaseName);

        databaseBuilder.BuildDbConnection = buildDbConnection;

        // Allow polymorphic access to unique database resources.
        databaseBuilder.PrepareConnections();

        // Avoid logging
        databaseBuilder.CreateDataItemViewStrategyFactory(new NoOpBuildLogger());

        return databaseBuilder;
    }

    /// <summary>
    /// Connects through the sync factory and then switches to the named database. The connection is
    /// not disposed here; it stays with the builder that receives it.
    /// </summary>
    private IWrappedSqlConnection CreateNewDatabaseConnection(string databaseName)
    {
        var connection = SyncSqlConnectionFactory.CreateSqlConnection();
        connection.ChangeDatabaseAndOpen(databaseName);
        return connection;
    }
}
