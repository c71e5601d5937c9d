/*
 * Manages warehouse databases recorded in the master store: building them, tracking their status
 * and usage, handling ownership and user access, and turning metadata into design versions. Build
 * is the central path. Under a per-database named synchronisation it reloads the entity and runs
 * ordered pre-checks, any of which can end the build early. Otherwise it marks the database
 * Building, assembles a build request and hands it to a full or verify-only builder, then records
 * status, history, statistics, logs and events. Most public members change master entities and
 * call SaveChanges themselves, while the internal AddUserAccess overloads and TransferOwnership
 * leave saving to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.SqlClient;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using NLog;
using Dorlavex.Branding;
using Dorlavex.Database.Metadata;
using Dorlavex.FS;
using Dorlavex.FS.Handlers.CreateDefaultStatementAndDetailsIfNoneExist;
using Dorlavex.FS.Models;
using Dorlavex.FS.StatementStructure;
using Dorlavex.Identity;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.BFP.BudgetCatchUp;
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Contexts.DatabaseAction;
using Dorlavex.Master.Contexts.FinancialStatements;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Contexts.Validators;
using Dorlavex.Master.Constants;
using Dorlavex.Master.DataProvenance;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Events;
using Dorlavex.Master.Extensions;
using Dorlavex.Master.Handlers.RenameStatement;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.DatabaseBuild.PhysicalDatabase;
using Dorlavex.Master.Helpers.Settings;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Services.DatabaseBuild;
using Dorlavex.Sync.Entities;
using Shared;
using Shared.ContextHelpers;
using Shared.CQS;
using Shared.EF.Transactions;
using Shared.EventBus;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.GuidProvider;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Models;
using Shared.Sql.Connection;
using Shared.Time;
using Subdomain = Dorlavex.Identity.Subdomain;
using Stream = Dorlavex.Database.Metadata.Stream;
using Dimension = Dorlavex.Master.Models.Project.Dimension;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// workflow for building
    /// hangfire jobs have jobid, name, key (an id for the database we should look at)
    /// Try to obtain a master app lock with just key being the database id - note that this may not be possible across all versions of sql.
    /// Do the pre build checks in the pre build case - if pre build checks fail abort, suspend etc
    /// Lock layers for that database (using the name as the argument) exclusively
    /// Threads need to be synchronous (current model is fine based on hangfire, and this prior information)
    /// Release the app lock when the build is complete to allow other builds to proceed.
    /// </summary>
    public class DatabaseContext : IUserTransferrable, IDatabaseContext, IDatabaseStatusProvider
    {
        /// <summary>
        /// Used only by GetDatabasePrefix, as the last fallback when neither the organisation
        /// subdomain nor the system setting supplies a prefix.
        /// </summary>
        private readonly IBrandProvider _brandProvider;

        /// <summary>
        /// Lock timeout passed to sp_getapplock in GetEntityByIdWithExclusiveLock: 60000 ms, so a
        /// caller waits up to one minute for another holder of the same database lock before the
        /// call fails.
        /// </summary>
        private const int MILLISECONDS_IN_MINUTE = 60000;

        /// <summary>
        /// Internal, so instances are created from within this assembly. Every collaborator is
        /// injected and stored once in a get-only property, so per-build values live only in the
        /// locals of Build and never leak between calls.
        /// </summary>
        internal DatabaseContext(
            MasterContext master,
            IMasterEntities masterEntities,
            ISyncEntities syncEntities,
            IDatabaseBuildFlagManager databaseBuildFlagManager,
            IFeatureFlagRepository featureFlagRepository,
            IDatabaseSettingsContext databaseSettingsContext,
            IDatabaseAuthoriser databaseAuthoriser,
            ILicenceSettingContext licenceSettingContext,
            ISystemSettingRepository systemSettingsRepository,
            IVersionContext versionContext,
            ILogBuildContext logBuildContext,
            IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory,
            IMasterSqlConnectionFactory masterSqlConnectionFactory,
            IMasterSqlConnectionCache masterSqlConnectionCache,
            IAnyDbConnectionFactory anyDbConnectionFactory,
            IOrganisation organisation,
            IGuidProvider guidProvider,
            IDatabasePreBuildHelper databasePreBuildHelper,
            IDatabaseValidator databaseValidator,
            IProjectValidator projectValidator,
            IClock clock,
            IDatabaseSuspensionHelper databaseSuspensionHelper,
            IApplicationErrorLogger applicationErrorLogger,
            IIntervalUsageStatistics intervalUsageStatistics,
            ISynchronisationFactory synchronisationFactory,
            IBrandProvider brandProvider,
            IDatabaseRepository databaseRepository,
            IProvenanceHelper provenanceHelper,
            IDatabaseModelEnricher databaseModelEnricher,
            IDatabaseProjectService databaseProjectService,
            IGeneratedItemsHydrator generatedItemsHydrator,
            IRetainedEarningsMappingService retainedEarningsMappingService )
        {
            Master = master;
            DatabaseSettingsContext = databaseSettingsContext;
            DatabaseAuthoriser = databaseAuthoriser;
            DatabaseBuildFlagManager = databaseBuildFlagManager;
            FeatureFlagRepository = featureFlagRepository;
            MasterEntities = masterEntities;
            DatabaseProjectService = databaseProjectService;
            ItemsHydrator = generatedItemsHydrator;
            AnyDbConnectionFactory = anyDbConnectionFactory;
            LicenceSettingContext = licenceSettingContext;
            SystemSettingsRepository = systemSettingsRepository;
            Organisation = organisation;
            VersionContext = versionContext;
            LogBuildContext = logBuildContext;
            SyncSqlConnectionFactory = syncSqlConnectionFactory;
            MasterSqlConnectionFactory = masterSqlConnectionFactory;
            MasterSqlConnectionCache = masterSqlConnectionCache;
            GuidProvider = guidProvider;
            SyncEntities = syncEntities;
            DatabasePreBuildHelper = databasePreBuildHelper;
            DatabaseValidator = databaseValidator;
            ProjectValidator = projectValidator;
            Clock = clock;
            DatabaseSuspensionHelper = databaseSuspensionHelper;
            ApplicationErrorLogger = applicationErrorLogger;
            IntervalUsageStatistics = intervalUsageStatistics;
            SynchronisationFactory = synchronisationFactory;
            _brandProvider = brandProvider;
            DatabaseRepository = databaseRepository;
            ProvenanceHelper = provenanceHelper;
            DatabaseModelEnricher = databaseModelEnricher;
            RetainedEarningsMappingService = retainedEarningsMappingService;
        }

        /// <summary>
        /// Root context through which this class reaches users, items, sources, activity logs, the
        /// event bus, the build queue and the master connection string.
        /// </summary>
        private MasterContext Master { get; }
        private IProvenanceHelper ProvenanceHelper { get; }
        public IDatabaseProjectService DatabaseProjectService { get;  }
        private IGeneratedItemsHydrator ItemsHydrator { get; }
        private ILicenceSettingContext LicenceSettingContext { get; }
        private ISystemSettingRepository SystemSettingsRepository { get; }
        private IFeatureFlagRepository FeatureFlagRepository { get; }
        private IAnyDbConnectionFactory AnyDbConnectionFactory { get; }
        private IMasterEntities MasterEntities { get; }
        private IDatabaseSettingsContext DatabaseSettingsContext { get; }
        private IDatabaseBuildFlagManager DatabaseBuildFlagManager { get; }
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        private IVersionContext VersionContext { get; }
        private ILogBuildContext LogBuildContext { get; }
        private IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; }
        private IMasterSqlConnectionFactory MasterSqlConnectionFactory { get; }
        private IMasterSqlConnectionCache MasterSqlConnectionCache { get; }
        private IOrganisation Organisation { get; }
        private IGuidProvider GuidProvider { get; }
        private ISyncEntities SyncEntities { get; }
        private IDatabasePreBuildHelper DatabasePreBuildHelper { get; }
        private IDatabaseValidator DatabaseValidator { get; }
        private IProjectValidator ProjectValidator { get; }
        private IClock Clock { get; }
        private IDatabaseSuspensionHelper DatabaseSuspensionHelper { get; }
        private IApplicationErrorLogger ApplicationErrorLogger { get; }
        private IIntervalUsageStatistics IntervalUsageStatistics { get; }
        private ISynchronisationFactory SynchronisationFactory { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        private IDatabaseModelEnricher DatabaseModelEnricher { get; }
        private IRetainedEarningsMappingService RetainedEarningsMappingService { get; }

        internal static readonly string VERIFICATION = "Verification";
        /// <summary>
        /// Written to only when group synchronisation for statements fails, alongside the
        /// application error logger.
        /// </summary>
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Loads both entities by ID, then delegates to the internal overload, which skips users
        /// who already have access. It then commits, so this is the only AddUserAccess entry that
        /// saves.
        /// </summary>
        public void AddUserAccess(int databaseID, int userID)
        {
            var databaseEntity = DatabaseRepository.GetEntityByID(databaseID);

            var userEntity = Master.Users.GetEntityByID(userID);

            AddUserAccess(databaseEntity, userEntity);

            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Runs one build end to end and returns its result. In phase one, inside the named
        /// synchronisation, it decides whether to proceed. In phase two, outside it, it builds and
        /// records the outcome. preQueueStatus is used only by the suspension decision, and
        /// databaseIsRebatesSource only by the suspension check. An early ending returns before any
        /// builder runs, before any start or end event is raised and before the status becomes
        /// Building.
        /// </summary>
        public DatabaseBuildResult Build(BuildRequest buildRequest, BuildSettings buildSettings, BuildRequestOptions buildRequestOptions, CancellationTokenSource cancellationTokenSource, DatabaseStatus preQueueStatus, bool databaseIsRebatesSource)
        {
            var database = DatabaseRepository.GetEntityByID(buildRequest.DatabaseID);

            // One identifier and one Unix-seconds timestamp are shared by the start and end
            // events, so both notifications of the same build carry matching values.
            var buildUID = Guid.NewGuid();
            var eventInitiationTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            var superUserTimezoneInfo = Master.Users.WithoutAuth_GetByUserName("dorlavex").TimeZoneInfo; // this establishes the timezone string that we pin build logs. We're pretending that we are the superuser due to the fact that we're querying without auth and this is the only utility that supplies Tz without auth
            var buildInitiationTimeInSuperUserTz = TimeZoneInfo.ConvertTime(Clock.UtcNow, superUserTimezoneInfo);

            // These are filled inside the synchronised block and read after it. maybeProject is
            // set only by CheckForNoDesignMaybe, so phase two relies on that check having run and
            // passed.
            Maybe<EFVersion> maybeLatestVersion = default;
            Maybe<Project> maybeProject = default;

            Maybe<EarlyTerminationDecision> earlyTerminationDecision = default;
            // Flags derived by the pre-build helper. They are ORed into the stored flags both when
            // logging an early ending and when choosing the builder.
            var triggerBuildFlagsFromPrechecks = TriggerBuildFlagsEnum.None;
            DateTime? previouslyBuiltTime = default;

            // The last-built time is looked up only when the physical database exists and is
            // online, because GetLastBuilt connects to it. Otherwise it stays null in the logged
            // data.
            if (MasterSqlConnectionCache.WrappedSqlConnection.DatabaseExistsAndIsOnline(database.Name))
            {
                previouslyBuiltTime = GetLastBuilt(database.ID);
            }

            Dorlavex.Master.DataProvenance.Graph<Dependency> dependencyGraph = default;

            // Named synchronisation scoped to this organisation and database. It uses the same
            // resource name that GetEntityByIdWithExclusiveLock passes to sp_getapplock. The
            // Building status is saved before this block is left.
            using (SynchronisationFactory.CreateIndependent(MasterSqlConnectionFactory, $"Organisation_{Organisation.ID}_Database_{database.ID}"))
            {

                try
                {

                    MasterEntities.WrappedEntry(database)
                                  .Reload(); // Even since searchable items, However if we don't do it this way it will hit the query cache

                    // IsDesigned is recomputed from whether any version rows exist, so the checks
                    // and flags below see the current design state.
                    SetIsDesigned(database);

                    maybeLatestVersion = database.LatestVersion;

                    // The checks run in this order, and Or stops at the first one that returns a
                    // decision: suspension, missing design, pre-build status, design validation,
                    // then item hydration. The order matters because CheckForNoDesignMaybe stores
                    // the repaired project, which the later three read with GetValueOrThrow. For
                    // example, a database found to need suspension never has its design
                    // deserialised.
                    earlyTerminationDecision =
                        CheckIfDatabaseShouldBeSuspendedMaybe()
                            .Or(CheckForNoDesignMaybe)
                            .Or(PreBuildCheckMaybe)
                            .Or(ValidateProjectMaybe)
                            .Or(PreBuildRepairCheckMaybe);

                    // The dependency graph of what this database uses is built even when a
                    // decision was already reached. The trigger flags computed next from it are
                    // also logged for early failures and sync back-offs.
                    dependencyGraph = ProvenanceHelper.UsesWhat(DependencyRequestType.Database, database.ID, new DependencyGraphOptions());
                    // The result is passed on as willBeWipedByBackup to the flag calculation,
                    // together with the build type and the initiation time in the pinned timezone.
                    var willBeWipedByBackup = Master.DatabaseLastUpdateChecker.TryAddTriggersToDependencies(database.ID, dependencyGraph);

                    triggerBuildFlagsFromPrechecks = DatabasePreBuildHelper.GetNewBuildTriggerFlags(
                        database,
                        maybeLatestVersion.GetValueOrThrow(),
                        buildRequest.BuildRequestType,
                        buildInitiationTimeInSuperUserTz,
                        willBeWipedByBackup,
                        dependencyGraph
                    );
                }
                catch (Exception ex)
                {
                    // Any exception from the checks, the graph or the flag calculation replaces
                    // whatever decision was reached with a generic early failure. The exception
                    // itself goes only to the application error log, not into the build error
                    // message.
                    ApplicationErrorLogger.LogException(ex, "EXCEPTION");
                    earlyTerminationDecision = new EarlyFailBuildDecision(database, "Exception thrown during database build pre-check", Clock);
                }

                if (earlyTerminationDecision.HasValue)
                {
                    // The decision writes its terminal state to the entity and produces the
                    // result. The logging and the save below are all that happens before
                    // returning.
                    var earlyTerminationSettling = earlyTerminationDecision.GetValueOrThrow();

                    // Because we had to reload in the transaction not in isolation to check for failure, we must reload again otherwise we might overwrite other writes from other processes
                    MasterEntities.WrappedEntry(database).Reload();

                    // Captured after the reload and before ApplyTerminalStateToDatabase. The
                    // logged flags are the stored ones ORed with the pre-check flags, e.g. stored
                    // 0b0010 and pre-check 0b0100 give 0b0110.
                    var previousBuildTriggerFlags = database.TriggerBuildFlags;
                    earlyTerminationSettling.ApplyTerminalStateToDatabase();
                    var earlyTerminationBuildResult = earlyTerminationSettling.ToResult();
                    var buildFlagForCheckedRunningBuild = (TriggerBuildFlagsEnum)(previousBuildTriggerFlags | (int)triggerBuildFlagsFromPrechecks);
                    // With the quicker-builds V2 flag on, the flags marking that items might be
                    // updated are masked out of the logged value, matching the masking applied on
                    // the real build path further down.
                    if (FeatureFlagRepository.Feature_EnableQuickerDatabaseBuildsV2)
                    {
                        buildFlagForCheckedRunningBuild = buildFlagForCheckedRunningBuild.MaskOutItemMightBeUpdatedBuildFlags();
                    }

                    // Usage is fetched only for logging here; nothing on the early path resets it.
                    var usageToLog = IntervalUsageStatistics.GetOrCreateDefault(database.ID);

                    // Logging depends on the decision type. A suspension writes the master log and
                    // metrics with no flags. An early failure writes both with the combined flags.
                    // A sync-pending back-off writes metrics only. Any other decision, such as
                    // AlreadyBuildingDecision, is not logged.
                    if (earlyTerminationSettling is SuspendedDatabaseDecision)
                    {
                        LogForEarlyEndedBuild(database, buildRequest.BuildRequestType, TriggerBuildFlagsEnum.None, earlyTerminationBuildResult, LogBuildStatus.Suspended, usageToLog, previouslyBuiltTime);
                    }
                    else if (earlyTerminationSettling is EarlyFailBuildDecision)
                    {
                        LogForEarlyEndedBuild(database, buildRequest.BuildRequestType, buildFlagForCheckedRunningBuild, earlyTerminationBuildResult, LogBuildStatus.Failed, usageToLog, previouslyBuiltTime);
                    }
                    else if (earlyTerminationSettling is SyncPendingThusBackOffDecision)
                    {
                        LogToMetricsForEarlyEndedBuild(database, buildRequest.BuildRequestType, buildFlagForCheckedRunningBuild, earlyTerminationBuildResult, usageToLog, previouslyBuiltTime);
                    }


                    // Commits the terminal state and any added master log row before returning; no
                    // builder runs for this request.
                    MasterEntities.SaveChanges();

                    return earlyTerminationBuildResult; // completed transaction does not log bad status, but does log date of status. We care about this
                }

                // Reached only when no check stopped the build. The status becomes Building and
                // any suspension is lifted. Saving here, still inside the synchronisation, makes
                // the change visible before the block is left.
                database.Status = "Building";
                database.IsSuspended = false;

                MasterEntities.SaveChanges();
            }

            MasterEntities.WrappedEntry(database).Reload(); // Even since searchable items, However if we don't do it this way it will hit the query cache, outside transcaction so that we can retain isolated readcommitted readlock, unlocking the read committed on this database when the synchronisation has exited, but allow us to still read the latest changes
            // Recomputed from the freshly reloaded entity rather than the value read in phase one,
            // so flags set by other processes since then are included in the build reasons.
            var triggerBuildFlags = (TriggerBuildFlagsEnum)(database.TriggerBuildFlags | (int)triggerBuildFlagsFromPrechecks);

            if (FeatureFlagRepository.Feature_EnableQuickerDatabaseBuildsV2)
            {
                triggerBuildFlags = triggerBuildFlags.MaskOutItemMightBeUpdatedBuildFlags();
            }

            // Both values are present here. A missing version makes CheckForNoDesignMaybe fail the
            // build early, so reaching this line means that check stored the project.
            var latestVersion = maybeLatestVersion.GetValueOrThrow();
            var project = maybeProject.GetValueOrThrow();

            var databaseModel = DatabaseRepository.CreateModelFromEntity(database);
            // A missing UseABSwapMethod setting counts as false. With A/B swap the live name is
            // taken unchanged; without it the live name is the cleaned database name. In both
            // cases the build name is derived from the live name and the swap choice.
            var useABSwapMethod = new SettingsManager<EFSetting>(database).GetBooleanSetting("UseABSwapMethod", false);

            var liveDatabaseName = useABSwapMethod
                ? database.Name
                : CleanDatabaseName.GetCleanDatabaseName(database.Name);
            var databaseFeatures = new DatabaseFeatures(SystemSettingsRepository, FeatureFlagRepository, LicenceSettingContext, Organisation.IsCloud); 
            // The retained earnings mapping is fetched only when the feature is enabled; otherwise
            // the request carries None.
            var retainedEarnings = databaseFeatures.FsRetainedEarningsMappingIsEnabled
                ? CSharpFunctionalExtensions.Maybe.From<IRetainedEarnings>(RetainedEarningsMappingService.GetRetainedEarningsMapping(
                    databaseModel.ID,
                    null))
                : CSharpFunctionalExtensions.Maybe<IRetainedEarnings>.None;
            // Everything the builder needs is gathered into one request, including the
            // cancellation source, so a running build can be stopped, and the combined trigger
            // flags as the build reasons.
            var buildSettingsForStrategy = new DatabaseBuildRequest
            {
                Project = project,
                LiveDatabaseName = liveDatabaseName,
                BuildDatabaseName = GetBuildDatabaseName.Get(liveDatabaseName, useABSwapMethod),
                SyncSqlConnectionFactory = SyncSqlConnectionFactory,
                MasterSqlConnectionFactory = MasterSqlConnectionFactory,
                SyncItemContext = Master.InternalItems,
                AnyDbConnectionFactory = AnyDbConnectionFactory,
                BuildRequestType = buildRequest.BuildRequestType,
                SqlCommandTimeout = SystemSettingsRepository.Build_Sql_Timeout,
                CancellationTokenSource = cancellationTokenSource,
                VersionID = latestVersion.Number,
                Database = databaseModel,
                Organisation = Organisation,
                LogBuildContext = LogBuildContext,
                PhysicalDatabaseSettings = new PhysicalDatabaseSettings(DatabaseSettingsContext, database.ID),
                BuildInitiationTimeInSuperUserTz = buildInitiationTimeInSuperUserTz,
                UseAbSwap = useABSwapMethod,
                DatabaseFeatures = databaseFeatures,
                ItemRepository = Master.InternalItems.ItemRepository,
                BudgetCatchUpHandler = new BudgetCatchUpHandler(new BuiltDatabaseService(SyncSqlConnectionFactory.CreateSqlConnection), VersionContext, Master.Items, Clock),
                IsBFLicenced = LicenceSettingContext.Licence_Budgeting_And_Forecasting,
                FinancialStatementsLicence = LicenceSettingContext.Licence_Financial_Statements,
                QuerySqlUserUsername = SystemSettingsRepository.QuerySqlUser_Username,
                BuildReasons = triggerBuildFlags,
                LogDataConversionWarnings = buildRequestOptions.LogDataConversionWarnings,
                GuidProvider = GuidProvider,
                RetainedEarnings = retainedEarnings
            };

            // The handler receives the request object itself and fills in account mapping details
            // from the database's statements. The loop below then reads the request's Statements.
            new PopulateAccountMappingsSyncItemDetails(GetStatementsService().GetStatementsByDatabaseID)
                .Handle(new PopulateAccountMappingsSyncItemDetailsCommand
                {
                    BuildRequestToPopulate = buildSettingsForStrategy
                });

            // Statements without a top-level dimension GlobalID get one resolved and persisted
            // before the build uses them.
            foreach (var statement in buildSettingsForStrategy.Statements)
            {
                if (statement.TopLevelDimensionGlobalID == Guid.Empty)
                {
                    ResolveStatementTopLevelDimensionGlobalId(statement, project.Dimensions);
                }
            }

            IDatabaseBuilderBase databaseBuilder;

            // A full build runs when any trigger flag is set or quicker builds are off. Only a
            // build with no flags and quicker builds on becomes a verify-only run.
            var databaseDoesNotHaveUpdatedFlagsAndRequiresMasterUpdate = triggerBuildFlags.Any() || !databaseFeatures.EnableQuickerDatabaseBuilds;

            if (databaseDoesNotHaveUpdatedFlagsAndRequiresMasterUpdate)
            {
                // Before a full build the stored flags are cleared and PreviousBuildNotSuccessful
                // is set and saved. If the run fails or the process stops, the next build still
                // has a reason to run; a successful build unsets the flag below.
                DatabaseBuildFlagManager.ClearBuildTriggerFlags(database.ID);
                DatabaseBuildFlagManager.SetBuildTriggerFlag(database.ID, TriggerBuildFlagsEnum.PreviousBuildNotSuccessful);
                MasterEntities.SaveChanges();

                databaseBuilder = new DatabaseBuilder(buildSettingsForStrategy, Clock);

                // The start event is raised only for full builds; verify-only runs emit just the
                // end event.
                Master.EventBus.Notify(new DatabaseBuildStartedEvent(Organisation.Subdomain.GetValueOrDefault(), buildRequest.DatabaseID, buildUID, latestVersion.Number, project, eventInitiationTime));
            }
            else
            {
                databaseBuilder = new VerifyOnlyDatabaseBuilder(buildSettingsForStrategy, Clock);
            }

            var response = databaseBuilder.Execute();

            if (response.Status == BuildStatus.Success)
            {
                // On success the entity is reloaded to pick up changes saved elsewhere while the
                // build ran. Then the PreviousBuildNotSuccessful marker set before the build is
                // removed.
                MasterEntities.WrappedEntry(database).Reload();

                DatabaseBuildFlagManager.UnsetBuildTrigger(database.ID, TriggerBuildFlagsEnum.PreviousBuildNotSuccessful);

                // Clones are other database rows with the same Name. The query is materialised
                // before the rename below, because it filters on database.Name and would otherwise
                // match the new name.
                var databaseClones = GetAllClones(database).ToList();

                // With A/B swap the freshly built copy's name becomes the database name; without
                // it the live name is kept. Each clone is renamed to match, so clones keep sharing
                // the name.
                database.Name = useABSwapMethod ? buildSettingsForStrategy.BuildDatabaseName : buildSettingsForStrategy.LiveDatabaseName;
                if (databaseClones.Any())
                {
                    foreach (var clone in databaseClones)
                    {
                        clone.Name = database.Name;
                    }
                }

                // Applies only when the builder reported a views strategy; otherwise the stored
                // value is left unchanged.
                response.UpdatedBuildViewsStrategy.Execute(strategy => database.BuildViewsStrategy = strategy.ToString());

                // History is populated only when the built design version differs from the one
                // last recorded. firstRun is true when the database has no history rows yet.
                if (database.VersionID != latestVersion.Number)
                {
                    PopulateHistory(database.ID, project, !database.DatabaseHistories.Any());
                    response.DatabaseHistoryAdded = true;
                }
            }

            response.DatabaseName = database.Name;

            // Success and Verified both mean a usable database. The verification time is stamped,
            // the size is read from the database under its final name, and the status becomes
            // Available.
            if (response.Status == BuildStatus.Success || response.Status == BuildStatus.Verified)
            {
                database.LastVerified = DateTimeOffset.UtcNow;

                using (var databaseConnection = AnyDbConnectionFactory.CreateSqlConnection(database.Name))
                {
                    response.SizeInMB = databaseConnection.GetDatabaseSize(); // This is being dumb as shit due to the size calculations, this is based on data warehouse, not the database build itself, i.e. 2600 + databases in an org will tone the fuck out of this, and we arent using it anywhere
                }

                // Finance databases get default statement definitions and group synchronisation
                // only after a full successful build, using the GlobalIDs of the Category and
                // Classification dimensions. Deleted-statement cleanup also runs after a
                // verification. So does variance stream migration, when the financial statements
                // licence is present.
                if (database.IsFinance)
                {
                    if (response.Status == BuildStatus.Success)
                    {
                        InsertDefaultFinancialStatementDefinitions(database.ID,
                            project.Dimensions.First(dim => dim.Name == "Category")
                                .GlobalID.Value,
                            project.Dimensions.First(dim => dim.Name == "Classification")
                                .GlobalID.Value);
                        SynchroniseGroupsForStatements(database.Name, database.ID, database.DisplayName);
                    }

                    CleanUpDeletedStatements(database.ID);
                    if (LicenceSettingContext.Licence_Financial_Statements)
                        MigrateVarianceStreamsToBudgetMappings(database.ID, project.Streams);
                }

                // Real-time catch-up runs only after a successful build that reported real-time
                // sync items.
                if (response.Status == BuildStatus.Success && response.HasRealTimeSyncItems)
                {
                    Master.InternalItems.RealTimeDataIngestor.CatchUpDatabase(database.Name, databaseBuilder as IDatabaseBuilder);
                }

                database.Status = "Available";
            }
            else if (response.Status == BuildStatus.Cancelled)
            {
                //We can't guarantee the current state of the database and whether it is actually online or not, so we need to fetch this.
                database.Status = MasterSqlConnectionCache.WrappedSqlConnection.DorlavexDatabaseIsReady(database.Name)
                    ? "Available"
                    : null;
            }
            else
            {
                // Any other status marks the database Failed. The error from this database's
                // newest build log row, found by highest ID, is copied into the result.
                database.Status = "Failed";
                response.ErrorMessage = MasterEntities.EFLogBuilds
                                                      .Where(lb => lb.DatabaseID == database.ID)
                                                      .OrderByDescending(lb => lb.ID)
                                                      .Take(1)
                                                      .Select(lb => lb.Error)
                                                      .First();
            }

            // The job ID is kept on cancellation and cleared for every other outcome, while the
            // cancellation request flag is reset in all cases.
            if (response.Status != BuildStatus.Cancelled)
            {
                database.BuildJobID = null;
            }

            database.BuildJobCancellationRequested = default;

            // Every outcome that got past the pre-checks advances the next scheduled run and
            // records the latest design version, even when the build failed or was cancelled.
            database.UpdateNextRunFromBuildSchedule();
            database.VersionID = latestVersion.Number;
            response.DesignVersion = latestVersion.Number;
            // Usage statistics are read before logging and reset only after a successful build has
            // been logged. The log therefore carries the usage accumulated since the last success.
            var loggedUsageStatistics = IntervalUsageStatistics.GetOrCreateDefault(database.ID);
            MasterEntities.SaveChanges(); // I know we're saving a lot, but it's not hurting anyone and these are not transactional until we turn it AmbientTransactionConfig.Config = AmbientTransactionConfig.TransactionScope; on again

            // Build log data for the metrics logger. The indexing type depends on the project and
            // the enabled features, and the last activity date comes from the activity log.
            var masterDatabaseBuildInfoLoggerData = new DatabaseBuildInfoLoggerData
            {
                DatabaseBuildRequestType = buildRequest.BuildRequestType,
                IndexingType = project.GetBuildIndexType(databaseFeatures),
                DatabaseEntity = database,
                DatabaseBuildResult = response,
                OrganisationID = Organisation.ID,
                OrganisationName = Organisation.Subdomain.Map(subdomain => subdomain.Value).GetValueOrDefault(),
                SqlServerNameAndVersion = Master.MasterSQLServerNameAndVersion,
                Dimensions = project.Dimensions,
                TriggerBuildFlags = triggerBuildFlags,
                LastActivityDate = GetLastActivityDate(buildRequest.DatabaseID),
                MaxDate = response.Statistics.MaxDate,
                MinDate = response.Statistics.MinDate,
                NextGenFeatureFlag = buildSettings.NextGenETL,
                NextGenDuration = default, // we zero this out for normal - not interesting
                Usage = loggedUsageStatistics,
                PreviousBuiltTime = previouslyBuiltTime
            };

            DatabaseBuildInfoLogger.LogDatabaseBuildResult(masterDatabaseBuildInfoLoggerData, AnyDbConnectionFactory);

            if (response.Status == BuildStatus.Success)
            {
                IntervalUsageStatistics.ResetUsageStatistics(database.ID);
            }

            MasterEntities.SaveChanges();

            // Post-build step that receives the request, which holds both the live and build
            // names, together with the final status.
            using (var masterConnection = MasterSqlConnectionCache.WrappedSqlConnection)
            {
                PostBuildDropUnusedDatabase.Run(masterConnection, buildSettingsForStrategy, response.Status);
            }

            // The end event is raised for every build that got past the pre-checks. It carries the
            // same identifier and initiation time as the start event.
            Master.EventBus.Notify(new DatabaseBuildEndedEvent(Organisation.Subdomain.GetValueOrDefault(), buildRequest.DatabaseID, buildUID, response, buildRequest.BuildRequestType, eventInitiationTime));

            return response;

            // These local check functions close over database, the request and the Maybe locals of
            // Build, and are meant to be called from the Or chain above.
            Maybe<EarlyTerminationDecision> CheckIfDatabaseShouldBeSuspendedMaybe()
            {
                // Suspends when the helper says so for this request type. preQueueStatus is passed
                // to the decision along with the fixed inactivity message.
                if (DatabaseSuspensionHelper.DatabaseShouldBeSuspended(database, buildRequest.BuildRequestType, databaseIsRebatesSource))
                {
                    return new SuspendedDatabaseDecision(database, preQueueStatus, "Builds for this database have been suspended due to database inactivity.", Clock);
                }

                return Maybe<EarlyTerminationDecision>.None;
            }

            Maybe<EarlyTerminationDecision> CheckForNoDesignMaybe()
            {
                // Deserialises the latest version's project JSON and repairs it, with
                // finance-specific repair when IsFinance is set. With no latest version there is
                // no project and the build fails early. Otherwise the repaired project is stored
                // for the later checks.
                var repairedProject = maybeLatestVersion
                    .Map(version => JsonConvert.DeserializeObject<Project>(version.Project))
                    .Map(unrepairedProject => ProjectValidator.GetRepairedProject(unrepairedProject, database.IsFinance));

                if (repairedProject.HasNoValue)
                {
                    return new EarlyFailBuildDecision(database, "Database cannot be built. Database has no design.", Clock);
                }

                maybeProject = repairedProject.GetValueOrThrow();
                return Maybe<EarlyTerminationDecision>.None;
            }

            Maybe<EarlyTerminationDecision> PreBuildCheckMaybe()
            {
                // SyncPending leads to a back-off and AlreadyBuilding to its own decision. Any
                // other pre-build status lets the chain continue.
                var preBuildStatus = DatabasePreBuildHelper.GetPreBuildStatus(database, maybeProject.GetValueOrThrow(), buildRequest.RequestMetadata);

                if (preBuildStatus == PreBuildStatus.SyncPending)
                {
                    return new SyncPendingThusBackOffDecision(database, Clock);
                }

                if (preBuildStatus == PreBuildStatus.AlreadyBuilding)
                {
                    return new AlreadyBuildingDecision(database, Clock);
                }

                return Maybe<EarlyTerminationDecision>.None;
            }

            Maybe<EarlyTerminationDecision> ValidateProjectMaybe()
            {
                // An invalid design fails the build, with the validator's message as the error.
                var validateResponse = ProjectValidator.Validate(maybeProject.GetValueOrThrow());

                if (!validateResponse.IsValidDesign)
                {
                    return new EarlyFailBuildDecision(database, validateResponse.InvalidDesignErrorMessage, Clock);
                }

                return Maybe<EarlyTerminationDecision>.None;
            }

            Maybe<EarlyTerminationDecision> PreBuildRepairCheckMaybe()
            {
                // Hydrates the sync items the design uses. Result.Try turns any exception into a
                // failure whose message becomes the build error, rather than reaching the outer
                // catch.
                var hydrationResult = Result.Try(() => ItemsHydrator.HydrateProjectItems(maybeProject.GetValueOrThrow().SyncItemIDsInUse()));

                if (hydrationResult.IsFailure)
                {
                    return new EarlyFailBuildDecision(database, hydrationResult.Error, Clock);
                }

                return Maybe<EarlyTerminationDecision>.None;
            }
        }

        /// <summary>
        /// Matches a dimension by Title against the statement's TopLevelDimension name, and
        /// generates a new GUID when none matches. SingleOrDefault throws if two dimensions share
        /// the title. The chosen ID is set on the in-memory statement used by this build and also
        /// saved through the statements service.
        /// </summary>
        private void ResolveStatementTopLevelDimensionGlobalId(Statement statement,
            IEnumerable<Dimension> dimensions)
        {
            var dimensionName = statement.TopLevelDimension;
            var dim = dimensions.SingleOrDefault(d => d.Title == dimensionName);
            statement.TopLevelDimensionGlobalID = dim?.GlobalID ?? GuidProvider.NewGuid();
            GetStatementsService()
                .SetTopLevelDimensionGlobalIdForStatement(StatementId.From(statement.ID), statement.TopLevelDimensionGlobalID);
        }

        /// <summary>
        /// This assumes the database has already been updated.
        /// This writes to the log builds but this may change.
        /// </summary>
        private void LogToMasterForEarlyEndedBuild(EFDatabase database, DatabaseBuildRequestType requestType,
            TriggerBuildFlagsEnum buildFlags, DatabaseBuildResult result, LogBuildStatus buildStatus)
        {
            // Adds a build log row without saving; the caller's SaveChanges commits it.
            // Suspensions store no version. Missing start or end timings become the default
            // DateTimeOffset converted to UTC.
            var logBuilds = MasterEntities.EFLogBuilds;

            logBuilds.Add(new EFLogBuild
            {
                Database = database.DisplayName, 
                DatabaseID = database.ID,
                VersionID = buildStatus == LogBuildStatus.Suspended ? default(int?) : result.DesignVersion,
                TriggerBuildFlags = (int) buildFlags,
                StartTime = result.Timings.StartTime.GetValueOrDefault().UtcDateTime,
                EndTime = result.Timings.EndTime.GetValueOrDefault().UtcDateTime,
                Status = buildStatus.ToString(),
                Error = result.ErrorMessage,
                BuildRequestType = requestType.GetDescription(),
                BuildViewsStrategy = null,
            });
        }

        /// <summary>
        /// This assumes the database has already been updated.
        /// This writes to the log builds but this may change.
        /// </summary>
        private void LogToMetricsForEarlyEndedBuild(EFDatabase database, DatabaseBuildRequestType requestType,
            TriggerBuildFlagsEnum buildFlags, DatabaseBuildResult result, EFDatabaseUsage usageToLog, DateTime? previousBuiltTime)
        {
            // Metrics entry for an early ending: no dimensions and no min or max dates, since no
            // builder ran.
            var masterDatabaseBuildInfoLoggerData = new DatabaseBuildInfoLoggerData
            {
                DatabaseBuildRequestType = requestType,
                DatabaseEntity = database, 
                DatabaseBuildResult = result, 
                OrganisationID = Organisation.ID,
                OrganisationName = Organisation.Subdomain.Map(subdomain => subdomain.Value).GetValueOrDefault(),
                SqlServerNameAndVersion = Master.MasterSQLServerNameAndVersion,
                LastActivityDate = GetLastActivityDate(database.ID),
                Dimensions = Enumerable.Empty<Dimension>(),
                TriggerBuildFlags = buildFlags,
                MaxDate = null,
                MinDate = null,
                Usage = usageToLog,
                PreviousBuiltTime = previousBuiltTime
            };

            DatabaseBuildInfoLogger.LogDatabaseBuildResult(masterDatabaseBuildInfoLoggerData, AnyDbConnectionFactory);
        }

        /// <summary>
        /// Writes the same early ending to both the master build log and the metrics logger, master
        /// first.
        /// </summary>
        private void LogForEarlyEndedBuild(EFDatabase database, DatabaseBuildRequestType requestType,
            TriggerBuildFlagsEnum buildFlags, DatabaseBuildResult result, LogBuildStatus buildStatus, EFDatabaseUsage usageToLog, DateTime? previousBuiltTime)
        {
            LogToMasterForEarlyEndedBuild(database, requestType, buildFlags, result, buildStatus);
            LogToMetricsForEarlyEndedBuild(database, requestType, buildFlags, result, usageToLog, previousBuiltTime);
        }

        /// <summary>
        /// Delegates to CancelHungBuild with the database and build log sets, then saves whatever
        /// it changed.
        /// </summary>
        public void CancelHungBuild(int databaseID)
        {
            new CancelHungBuild(MasterEntities.EFDatabases, MasterEntities.EFLogBuilds).Do(databaseID);
            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Builds a new design version from existing database metadata. IDs are temporary and
        /// counted up from the current Unix time, so each item in the project gets a distinct ID:
        /// streams starting at T=1000 get 1000 and 1001, and the next scalar gets 1002. Position
        /// counters restart per group. The resulting project is serialised and saved under the next
        /// version number.
        /// </summary>
        public void ConvertMetadataToProject(int id, DatabaseMetadata databaseMetadata)
        {
            var db = DatabaseRepository.GetEntityByID(id);
            var proj = new Project();
            var i = 0;
            var tempid = Shared.Utilities.GetUnixTime();

            foreach (var s in databaseMetadata.Streams)
            {
                proj.Streams.Add(new Models.Project.Stream { Name = s.Name, Title = s.Name, ID = tempid++, Position = i });
                i++;
            }

            i = 0;
            // Scalars become measures first, so a later metadata measure whose name equals a
            // scalar's title is skipped. Positions of the added measures continue after the
            // scalars.
            foreach (var s in databaseMetadata.Scalars)
            {
                proj.Measures.Add(new Models.Project.Measure { Name = s.Name, Title = s.Name, Position = i, ID = tempid++, IsScalar = false });
                i++;
            }

            foreach (var f in databaseMetadata.Measures)
            {
                if (!proj.Measures.Any(x => x.Title == f.Name))
                {
                    // IsScalar is set here when the measure's source is not one of the scalar
                    // names, and only measures with this flag are rewritten by the loop below.
                    proj.Measures.Add(new Models.Project.Measure
                    {
                        Name = f.Name,
                        Title = f.Name,
                        Position = i,
                        ID = tempid++,
                        Calculation = f.Source,
                        IsScalar = !databaseMetadata.Scalars.Any(x => x.Name == f.Source),
                        Format = f.Format
                    });
                    i++;
                }
            }

            // For each flagged measure, a scalar name is looked for among the alphanumeric tokens
            // of the calculation. If it is found and some metadata measure has that scalar as its
            // source, each whole-word occurrence is replaced with that measure's name in
            // parentheses. Sales/Qty, with scalar Qty and metadata measure Quantity sourced from
            // Qty, becomes Sales/(Quantity).
            foreach (var f in proj.Measures.Where(x => x.IsScalar))
            {
                foreach (var s in databaseMetadata.Scalars)
                {
                    if (Regex.Matches(f.Calculation, @"[a-zA-Z0-9]*").Cast<Match>().Where(x => x.Value != string.Empty).Select(m => m.Value).ToArray().Any(x => x == s.Name))
                    {
                        var strPattern = @"\b" + s.Name + @"\b";
                        var measure = databaseMetadata.Measures.FirstOrDefault(x => x.Source == s.Name);
                        if (measure != null)
                            f.Calculation = Regex.Replace(f.Calculation, strPattern, "(" + measure.Name + ")");
                    }
                }
            }

            var p = 0;
            // Transaction properties get their own position counter, starting at 0.
            foreach (var a in databaseMetadata.TransactionProperties)
            {
                proj.Properties.Add(new Models.Project.Property { ID = tempid++, Name = a.Name, PropType = a.Type, Format = a.Format, Title = a.Name, Position = p });
                p++;
            }

            i = 0;
            p = 0;
            // Maps each metadata dimension ID to its temporary ID, so parent references can be
            // rewritten once every dimension exists.
            var dimMapping = new Dictionary<int, int>();
            foreach (var d in databaseMetadata.Dimensions)
            {
                var dimtempid = tempid++;
                dimMapping.Add(d.ID, dimtempid);
                var dim = new Dorlavex.Master.Models.Project.Dimension
                {
                    Name = d.Name,
                    Title = d.Name,
                    ParentID = d.ParentID,
                    ID = dimtempid,
                    Position = i,
                    HideCode = d.HideCode,
                    IncludeAsPropertyType = Models.Project.Dimension.IncludeAsProperty.Code,
                    Format = d.Type
                };


                foreach (var l in d.Links.List)
                    dim.Links.Add(new Dorlavex.Master.Models.Project.Link { Name = l.Name, value = l.Value });

                p = 0;

                // The property named Code is skipped, while each dimension is set to include its
                // code as a property type. Property positions restart at 0 for every dimension.
                foreach (var t in d.Properties.Where(x => !x.Name.Equals("Code")))
                {
                    var prop = new Models.Project.Property { ID = tempid++, Name = t.Name, Title = t.Name, Position = p, PropType = t.Type, Format = t.Format };
                    foreach (var l in t.Links.List)
                        prop.Links.Add(new Dorlavex.Master.Models.Project.Link
                        {
                            Name = l.Name,
                            value = l.Value
                        });
                    dim.Properties.Add(prop);
                    p++;
                }

                proj.Dimensions.Add(dim);
                i++;
            }

            // Runs after all dimensions are added, so a parent listed later still resolves. A
            // ParentID of zero or less means no parent and is left as it is. Each positive parent
            // must be one of the metadata dimensions, or the dictionary lookup throws.
            foreach (var d in proj.Dimensions.Where(d => d.ParentID > 0))
            {
                d.ParentID = dimMapping[d.ParentID];
            }

            // Starts from the standard period types, all at depth -1. Metadata periods with a
            // matching id overwrite depth, name, quantity and moving. Unmatched ids are appended
            // as new periods.
            proj.Periods = Models.Project.Project.GetStandardPeriodTypes();
            proj.Periods.ForEach(x => x.depth = -1); //starting off with all depths as -1

            foreach (var period in databaseMetadata.PeriodTypes)
            {
                var se = proj.Periods.FirstOrDefault(x => x.id == period.ID);
                if (null != se)
                {
                    se.depth = period.Depth;
                    se.name = period.Name;
                    se.quantity = period.PeriodQty;
                    se.moving = period.Moving;
                }
                else
                {
                    proj.Periods.Add(new Models.Project.Period
                    {
                        id = period.ID,
                        depth = period.Depth,
                        quantity = period.PeriodQty,
                        moving = period.Moving,
                        name = period.Name
                    });
                }
            }

            // Each synonym is stored as a project option, keyed by its key followed by the Synonym
            // suffix.
            foreach (var syn in databaseMetadata.Synonyms)
            {
                proj.Options.Add(syn.Key + "Synonym", syn.Value);
            }

            // The new version takes the current highest number plus one, or 1 when none exists.
            var version = (MasterEntities.EFVersions.Where(v => v.DatabaseID == id).Max(v => (int?)v.Number) ?? 0) + 1;

            MasterEntities.EFVersions.Add(new EFVersion { DatabaseID = id, Number = version, Project = proj.ToString(), ModifiedOn = DateTime.UtcNow });
            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Reports failure only when the build database exists and its Log table holds at least one
        /// ERROR row. A missing database or any exception, such as the table being absent, returns
        /// false.
        /// </summary>
        public bool HasBuildingFailed(string databaseBuildName)
        {
            try
            {
                if (MasterSqlConnectionCache.WrappedSqlConnection.DatabaseExists(databaseBuildName))
                {
                    using (var connection = AnyDbConnectionFactory.CreateSqlConnection(databaseBuildName))
                    {
                        return connection
                                 .DataTable("Select TOP 1 Type from Log where Type = 'ERROR'")
                                 .Rows.Count > 0;
                    }
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Requires read-all authorisation and returns a deferred query of other rows sharing the
        /// same physical name.
        /// </summary>
        private IEnumerable<EFDatabase> GetAllClones(EFDatabase database)
        {
            DatabaseAuthoriser.AuthoriseReadAll();
            return MasterEntities.EFDatabases.Where(d => d.Name == database.Name && d.ID != database.ID);
        }

        /// <summary>
        /// Projects owners into models and materialises the list, so the result no longer depends
        /// on the entity.
        /// </summary>
        public IEnumerable<Owner> GetOwnersForDatabase(int databaseID)
        {
            var databaseEntity = DatabaseRepository.GetEntityByID(databaseID);

            return databaseEntity.Owners
                .Select(o => new Owner
                {
                    ID = o.ID,
                    Name = o.Name,
                    Username = o.Username
                })
                .ToList();
        }

        /// <summary>
        /// Lists the databases to build once the given source has synced. Only designed databases
        /// outside sleep time are considered. OnSync schedules, or any database with a pending
        /// sync, qualify when their design uses the source. OnSync_SpecifiedSources schedules
        /// qualify when the source is among the named sources. If a last-built time is known, they
        /// also need every named source to have updated after it.
        /// </summary>
        public IEnumerable<Models.Database> GetAllReadyToBuildAfterSyncOfSource(int sourceID)
        {
            var databases = new List<EFDatabase>();
            var buildable = new IsDatabaseBuildOutsideOfSleepTime();

            // One step in one to one relationship (from sources side)
            foreach (var d in DatabaseModelEnricher.FilteredEnrichedEfDatabases(_ => true).Where(buildable.DatabaseCanBeBuilt).Where(d => d.IsDesigned))
            {
                var schedule = BuildSchedule.FromJson(d.BuildScheduleJSON);

                // A null schedule leaves Frequency null, so only the sync-pending flag can qualify
                // such a database.
                if (schedule?.Frequency == "OnSync" || d.IsSyncPending)
                {
                    if (Master.Sources.GetAllUsedByDatabaseDesign(d.ID).Any(s => s.ID == sourceID))
                    {
                        databases.Add(d);
                    }
                }
                else if (schedule?.Frequency == "OnSync_SpecifiedSources")
                {
                    // Say named sources A and B were updated at 10:00 and 08:00, and the last
                    // build was at 09:00. B is not newer, so the database is skipped until B syncs
                    // again. If the last-built lookup throws, lastBuilt stays null and the
                    // database is added.
                    var source = SyncEntities.EFSources.Where(s => schedule.SyncSources.Contains(s.Name));
                    if (source.Any(s => s.ID == sourceID))
                    {
                        DateTime? lastBuilt = null;
                        try
                        {
                            lastBuilt = GetLastBuilt(d.ID);
                        }
                        catch
                        {
                            // schedule for nonexisting database, continue
                        }
                        if (lastBuilt != null)
                            if (!source.All(s => s.LastUpdated > lastBuilt))
                            {
                                continue;
                            }

                        databases.Add(d);
                    }
                }
            }
            return DatabaseRepository.CreateModelsFromEntities(databases);
        }

        /// <summary>
        /// Groups user-database rows by user. The HashSet drops repeated database IDs, and users
        /// without rows get no entry.
        /// </summary>
        public Dictionary<int, HashSet<int>> GetUserIdToDatabaseIds()
        {
            var userIdToUserDatabase = MasterEntities.EFUserDatabases
                                                     .GroupBy(ud => ud.UserID)
                                                     .Select(ud => new
                                                                       {
                                                                           userId = ud.Key,
                                                                           values = ud.Select(u => u.DatabaseID)
                                                                       });

            var userIdToUserDatabaseMap = new Dictionary<int, HashSet<int>>();

            foreach (var d in userIdToUserDatabase)
            {
                var databaseIds = new HashSet<int>(d.values);
                userIdToUserDatabaseMap[d.userId] = databaseIds;
            }

            return userIdToUserDatabaseMap;
        }

        /// <summary>
        /// Takes the exclusive app lock before loading, so the lock is held for the caller's
        /// surrounding transaction. Returns the model built from the locked row.
        /// </summary>
        public Models.Database GetByIDWithExclusiveLock(int databaseID)
        {
            var databaseEntity = GetEntityByIdWithExclusiveLock(databaseID);

            return DatabaseRepository.CreateModelFromEntity(databaseEntity);
        }

        /// <summary>
        /// Keeps every setting of the master connection string and replaces only the initial
        /// catalog, so the same server and credentials reach the named database.
        /// </summary>
        public string GetConnectionString(string databaseName)
        {
            var masterConnectionStringBuilder = new SqlConnectionStringBuilder(Master.MasterConnectionString);
            masterConnectionStringBuilder.InitialCatalog = databaseName;

            return masterConnectionStringBuilder.ConnectionString;
        }

        /// <summary>
        /// Same result as the name overload, after looking the name up by ID.
        /// </summary>
        public string GetConnectionString(int databaseId)
        {
            var databaseName = DatabaseRepository.GetByID(databaseId).Name;

            var masterConnectionStringBuilder = new SqlConnectionStringBuilder(Master.MasterConnectionString)
            {
                InitialCatalog = databaseName
            };

            return masterConnectionStringBuilder.ConnectionString;
        }

        /// <summary>
        /// Resolution order is the organisation subdomain, then the global system setting, then the
        /// brand default; the first value that is not blank wins.
        /// </summary>
        public string GetDatabasePrefix()
        {
            // This kind of sucks. We can't set this organisation level so we make it database level and access in that way. It does apply to all databases in the org though.

            // Have organisation-level prefix.
            var organisationPrefix = Organisation.Subdomain.GetValueOrDefault();
            if (!string.IsNullOrWhiteSpace(organisationPrefix))
                return organisationPrefix;

            // fallback to old behaviour (got through update + migration... i think)
            var globalSetting = SystemSettingsRepository.DatabasePrefix;
            if (!string.IsNullOrWhiteSpace(globalSetting))
                return globalSetting;

            return _brandProvider.GetBrand().Core.DefaultCubePrefix;
        }

        internal DateTime? GetLastBuilt(int databaseID)
        {
            // Reads the last-built time stored in the target database itself, over a new master
            // connection switched to that database.
            var databaseEntity = DatabaseRepository.GetEntityByID(databaseID);

            //note: can't get this from the MasterSqlConnectionCache.WrappedSqlConnection, the cached connection is confined to the database name it was spawned with.
            using (var masterConnection = MasterSqlConnectionFactory.CreateSqlConnection())
            {
                masterConnection.ChangeDatabaseAndOpen(databaseEntity.Name);
                return masterConnection.DorlavexDatabaseLastBuilt(databaseEntity.Name);
            }
        }

        public IQueryHandler<RenameStatementQuery, Statement> GetRenameStatementsHandler()
        {
            // Returns a rename handler wired with a fresh statements service plus the master
            // entities, favourites and widgets.
            return new RenameStatement(GetStatementsService(), MasterEntities, MasterEntities.Favourites, MasterEntities.Widgets);
        }

        public DatabaseSetting GetSettings(int databaseID)
        {
            // Only the A/B swap setting is exposed in the returned model.
            var databaseEntity = DatabaseRepository.GetEntityByID(databaseID);

            return new DatabaseSetting
            {
                UseABSwapMethod = new SettingsManager<EFSetting>(databaseEntity).GetBooleanSetting("UseABSwapMethod")
            };
        }

        public DatabaseStatus GetStatus(int id)
        {
            // Projects just Status and ID without tracking, so no full entity is loaded or
            // attached.
            var databaseStatus = MasterEntities.EFDatabases.AsNoTracking()
                                                                 .Where(d => d.ID == id)
                                                                 .Select(d => new { d.Status, d.ID })
                                                                 .FirstOrDefault();

            return DatabaseRepository.GetModelStatusFromEntity(databaseStatus.Status, databaseStatus.ID);
        }

        public void PopulateHistory(int id, Project project, bool firstRun)
        {
            // Delegates to a history populator over the master entities, passing firstRun through
            // unchanged.
            var histPopulator = new DatabaseHistoryPopulator(MasterEntities);
            histPopulator.Populate(project, id, firstRun);
        }

        public void RemoveLastVersion(int id)
        {
            var databaseEntity = DatabaseRepository.GetEntityByID(id);
            // Takes the highest-numbered version for this database and removes it before saving.
            var version = MasterEntities.EFVersions.Where(v => v.DatabaseID == id).OrderByDescending(v => v.Number).FirstOrDefault();
            MasterEntities.EFVersions.Remove(version);
            MasterEntities.SaveChanges();
        }

        public void SetDatabaseNameToFormalName(int databaseID)
        {
            // Renames to the formal prefix_ID form; prefix org and ID 42 give org_42.
            var database = DatabaseRepository.GetEntityByID(databaseID);

            database.Name = GetFormalDatabaseName(database);
            MasterEntities.SaveChanges();
        }

        void IUserTransferrable.Transfer(EFUser fromUser, EFUser toUser)
        {
            // Explicit interface member that forwards to TransferOwnership; saving is left to the
            // caller.
            TransferOwnership(fromUser, toUser);
        }

        public void Update(Models.Database model)
        {
            // Validation runs first. Then the model is mapped onto the tracked entity and saved.
            DatabaseValidator.ValidateDatabaseModel(model);

            var entity = DatabaseRepository.GetEntityByID(model.ID);

            DatabaseRepository.PublicMapModelToEntity(model, entity);

            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Updates the last accessed field for the database.
        ///
        /// If the database is suspended, it will queue it to build.
        /// </summary>
        public void UpdateUsage(int databaseID)
        {
            // Selects this database plus every database whose Name equals a SubDatabaseName on a
            // user-database row for this database ID. Only ID and IsSuspended are fetched.
            var databasesToUpdate = MasterEntities.EFDatabases
                                                  .Where(db => db.ID == databaseID
                                                               || MasterEntities.EFUserDatabases.Any(ud => ud.DatabaseID == databaseID && ud.SubDatabaseName == db.Name))
                                                  .Select(e => new { e.ID, e.IsSuspended })
                                                  .ToList();

            foreach (var databaseToUpdate in databasesToUpdate)
            {
                // LastAccessed is written with a parameterised UPDATE that runs immediately,
                // outside change tracking.
                MasterEntities.Database.ExecuteSqlCommand("UPDATE [dbo].[Databases] SET [LastAccessed] = @0 WHERE [ID] = @1",
                                                          new SqlParameter("@0", DateTime.UtcNow),
                                                          new SqlParameter("@1", databaseToUpdate.ID));

                IntervalUsageStatistics.UpdateUsageStatistics(databaseToUpdate.ID, Clock.UtcNow);

                // Suspended databases are queued for an on-demand build with default options.
                if (databaseToUpdate.IsSuspended)
                {
                    Master.HangfireQueueBuild.Invoke(Organisation.Subdomain.GetValueOrDefault(), new BuildRequest(databaseToUpdate.ID, DatabaseBuildRequestType.ON_DEMAND), BuildRequestOptions.Default, true);
                }
            }

            MasterEntities.SaveChanges();
        }

        public void UpdateSchedule(int databaseID, BuildSchedule schedule)
        {
            // Stores the schedule as JSON, then updates suspension and next run on the entity
            // before saving.
            var databaseEntity = DatabaseRepository.GetEntityByID(databaseID);
            databaseEntity.BuildScheduleJSON = schedule.ToJson();
            databaseEntity.UpdateIsSuspendedFromBuildSchedule();
            databaseEntity.UpdateNextRunFromBuildSchedule();
            MasterEntities.SaveChanges();
        }

        public void SetUsersAsOwners(int databaseID, IEnumerable<int> ownerIds)
        {
            // Replaces the owner set with the listed users, each loaded by ID.
            var databaseEntity = DatabaseRepository.GetEntityByID(databaseID);

            databaseEntity.Owners.ClearAndAddMany(ownerIds.Select(userId => Master.Users.GetEntityByID(userId)));

            MasterEntities.SaveChanges();
        }

        internal void AddUserAccess(EFDatabase databaseEntity, EFUser userEntity, DateTime? asOfTimestamp = null)
        {
            // Does nothing when the user already has access. Otherwise the database's first
            // defined period becomes the default period. Does not save.
            if (userEntity.UserDatabases.Any(x => x.DatabaseID == databaseEntity.ID))
            {
                return;
            }

            AddUserAccess(databaseEntity, userEntity, databaseEntity.DefinedPeriods.FirstOrDefault(), asOfTimestamp);
        }

        internal void AddUserAccess(EFDatabase databaseEntity, EFUser userEntity, Entities.DefinedPeriod definedPeriodEntity, DateTime? asOfTimestamp = null)
        {
            // Skips a user who already has access, or a period that does not belong to this
            // database. Sequence is one more than the user's highest: existing 1 and 3 give 4, and
            // none gives 1. ModifiedOn uses asOfTimestamp unless it is null or default(DateTime).
            if (userEntity.UserDatabases.Any(x => x.DatabaseID == databaseEntity.ID) ||
                !databaseEntity.DefinedPeriods.Any(edp => edp.ID == definedPeriodEntity.ID))
            {
                return;
            }

            var userDatabase = new EFUserDatabase
            {
                User = userEntity,
                Database = databaseEntity,
                Sequence = (userEntity.UserDatabases.Max(ub => (int?)ub.Sequence) ?? 0) + 1,
                DefaultPeriod = definedPeriodEntity,
                ModifiedOn = asOfTimestamp.HasValue && asOfTimestamp.Value != default
                    ? asOfTimestamp.Value
                    : DateTime.UtcNow
            };

            MasterEntities.EFUserDatabases.Add(userDatabase);
        }

        internal void TransferOwnership(EFUser fromUser, EFUser toUser)
        {
            // Adds toUser only to databases where fromUser is the sole owner. fromUser is not
            // removed, and databases with several owners are unchanged. Does not save.
            foreach (var database in fromUser.OwnedDatabases)
            {
                if (database.Owners.Count() == 1)
                {
                    database.Owners.Add(toUser);
                }
            }
        }

        private EFDatabase GetEntityByIdWithExclusiveLock(int databaseID)
        {
            // Takes an exclusive sp_getapplock on the organisation and database resource, owned by
            // the current transaction and waiting up to one minute, before reading the row.
            var returnCodeParameter = new SqlParameter
            {
                ParameterName = "@ReturnCode",
                SqlDbType = SqlDbType.Int,
                Direction = ParameterDirection.Output
            };

            var resourceParameter = new SqlParameter
            {
                ParameterName = "@ResourceName",
                Value = $"Organisation_{Organisation.ID}_Database_{databaseID}"
            };

            var timeoutParameter = new SqlParameter
            {
                ParameterName = "@Timeout",
                Value = MILLISECONDS_IN_MINUTE
            };

            // The return code comes back in an output parameter. The result rows are ignored;
            // FirstOrDefault only forces the statement to execute.
            MasterEntities.Database.SqlQuery<object>(
                             "exec @ReturnCode = sp_getapplock @Resource = @ResourceName, @LockMode = 'Exclusive', @LockOwner = 'Transaction', @LockTimeout = @Timeout",
                             resourceParameter,
                             returnCodeParameter,
                             timeoutParameter)
                         .FirstOrDefault();

            // sp_getapplock returns a negative code on timeout, deadlock, cancellation or error,
            // and each of these becomes a DBConcurrencyException carrying the code.
            if ((int)returnCodeParameter.Value < 0)
            {
                throw new DBConcurrencyException(
                    $"Could not obtain an app lock for database {databaseID}. Error code: {returnCodeParameter.Value}");
            }

            // Raw query that aliases the BuildSchedule column to the BuildScheduleJSON property.
            // The tracked entity is then refreshed and IsDesigned recomputed. Returns null when no
            // row has the ID.
            var databaseEntity = MasterEntities.EFDatabases
                                               .SqlQuery("SELECT\r\n*,\r\nBuildSchedule AS BuildScheduleJSON\r\nFROM [Databases]\r\nWHERE id = @id",
                                                        new SqlParameter("@id", databaseID))
                                               .FirstOrDefault();

            if (databaseEntity != null)
            {
                MasterEntities.WrappedEntry(databaseEntity).Reload();
                SetIsDesigned(databaseEntity);
            }

            return databaseEntity;
        }

        private void SetIsDesigned(EFDatabase databaseEntity)
        {
            // A database counts as designed when at least one version row exists; the check is
            // untracked.
            var isDesigned = MasterEntities.EFVersions.AsNoTracking().Where(v => v.DatabaseID == databaseEntity.ID).Any();

            databaseEntity.SetIsDesigned(isDesigned);
        }

        private DateTime? GetLastActivityDate(int databaseID)
        {
            // Null when the activity log has no entry for the database.
            var logActivity = Master.LogActivity
                                    .GetLatestForDatabase(databaseID);

            return logActivity == null
                ? (DateTime?)null
                : logActivity.Date;
        }

        private void CleanUpDeletedStatements(int databaseID)
        {
            GetStatementsService().CleanupDeletedStatements.Handle(databaseID);
        }

        private string GetFormalDatabaseName(EFDatabase databaseEntity)
        {
            // Joins the current prefix and the database ID with an underscore.
            return $"{GetDatabasePrefix()}_{databaseEntity.ID}";
        }

        private IStatementsService GetStatementsService()
        {
            // Creates a new statements service on every call, built on the master connection
            // string and the lazy authorisation and restriction providers.
            return StatementsService.CreateWithMasterConnectionString(
                Master.MasterConnectionString,
                Master.LazyAuthorisationRequestor,
                Master.LazyRestrictions
            );
        }

        /// <summary>
        /// Creates the default statement, rows and grids if there are no statements for the database.
        /// </summary>
        private void InsertDefaultFinancialStatementDefinitions(int databaseID, Guid categoryDimensionGlobalId, Guid classificationDimensionGlobalId)
        {
            // The command carries the database ID and the category and classification dimension
            // GlobalIDs.
            GetStatementsService().CreateDefaultStatementAndDetailsIfNoneExist
               .Handle(new CreateDefaultStatementAndDetailsIfNoneExistCommand(databaseID, categoryDimensionGlobalId, classificationDimensionGlobalId));
        }

        /// <summary>
        /// Checks for Budgeting/Forecasting licence before calling this function
        /// </summary>
        /// <param name="databaseID"></param>
        /// <param name="streamsList"></param>
        private void MigrateVarianceStreamsToBudgetMappings(int databaseID, StreamsList streamsList)
        {

            new MigrateVarianceStreamsToBudgetMappings()
               .Handle(new MigrateVarianceStreamsToBudgetMappingsCommand
                {
                    DatabaseID = databaseID,
                    BudgetMappingsService = BudgetMappingsService.CreateWithMasterConnectionString(
                        Master.MasterConnectionString,
                        Master.LazyAuthorisationRequestor),
                    StreamsList = streamsList
                });
        }

        private void SynchroniseGroupsForStatements(string databaseName, int databaseID, string databaseTitle)
        {
            try
            {
                // Opens the built database, reads its metadata and syncs statement groups. Any
                // exception is logged as a warning and as an application error, then suppressed,
                // so the build result is unaffected.
                using (var connection = AnyDbConnectionFactory.CreateSqlConnection(databaseName))
                {
                    var databaseMetadata = new DatabaseMetadata(connection);

                    new SynchroniseGroupsForEachStatement(connection, GetStatementsService())
                       .Handle(new SynchroniseGroupsForEachStatementCommand
                        {
                            DatabaseID = databaseID,
                            DatabaseMetadata = databaseMetadata
                        });
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "A suppressed exception occurred building Database: {id} - {title}.", databaseID, databaseTitle);
                ApplicationErrorLogger.LogException(ex, "EXCEPTION");
            }
        }

        public decimal GetSize(string databaseName)
        {
            // Returns zero when opening the connection or querying the size fails for any reason.
            try
            {
                using (var dbConnection = new SqlConnection(GetConnectionString(databaseName)))
                    return Shared.Sql.Database.Size(dbConnection);
            }
            catch (Exception)
            {
                return decimal.Zero;
            }
        }
    }
}
