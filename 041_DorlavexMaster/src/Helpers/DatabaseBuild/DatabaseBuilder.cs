/*
 * Runs one database build from start to finish. Execute opens the master, sync and build
 * connections and creates the build database. It then runs a fixed sequence of step objects, each
 * given this builder, the build log and CheckAndThrowIfCancelled. Last, it gathers statistics,
 * swaps the build database into the live name when UseABSwap is off, and writes the outcome to the
 * master log. The steps share state through this instance: the connections, the settings read from
 * the request, and the timings and trace from the base class. BuildStatus, HasDataWarnings and
 * FailedBuildException are turned into the returned result in the finally block.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Database;
using static Dorlavex.Database.Constants;
using Dorlavex.Master.BFP.BudgetCatchUp;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Helpers.DatabaseBuild.DataItem;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Helpers.DatabaseBuild.PhysicalDatabase;
using Dorlavex.Master.Helpers.DatabaseBuild.Repositories;
using Dorlavex.Master.Helpers.DatabaseBuild.Steps;
using Dorlavex.Master.Helpers.DatabaseBuild.Steps.Validation;
using Dorlavex.Master.Helpers.DatabaseBuild.Validation;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Shared;
using Shared.CQS;
using Shared.EF;
using Shared.Extensions;
using Shared.GuidProvider;
using Shared.Sql.Connection;
using Shared.Time;
using System;
using System.Collections.Generic;
using System.Threading;
using NLog;
using Dorlavex.FS.Models;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.Services.DatabaseBuild;
using Dorlavex.Sync.Server.ItemData.Statistics;

namespace Dorlavex.Master.Helpers.DatabaseBuild;

/// <summary>
/// Concrete builder that Execute drives. Its 30-second CREATE_DB_RETRY_INTERVAL_MILLISECONDS is
/// used both as the retry interval given to CreateDatabaseStep and as the pause between swap
/// attempts.
/// </summary>
internal class DatabaseBuilder : DatabaseBuilderBase, IDatabaseBuilder
{
    // ReSharper disable InconsistentNaming
    private const int CREATE_DB_RETRY_INTERVAL_MILLISECONDS = 30000;
    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
    // ReSharper restore InconsistentNaming

    public DatabaseBuilder(DatabaseBuildRequest databaseBuildRequest, IClock clock) : base(databaseBuildRequest, clock)
    {
        // SqlCommandTimeout is read as whole seconds. The resulting span is passed to the schema
        // repositories and the data item error reporter.
        SqlCommandTimeoutTimeSpan = TimeSpan.FromSeconds(databaseBuildRequest.SqlCommandTimeout);
        RealTimeItemsManager =
            new RealTimeItemsManager(databaseBuildRequest.Project, databaseBuildRequest.ItemRepository,
                MaxSyncRowNumberQuery.FactoryCreate);
        // Fixed once at construction. It later decides whether RealTimeCatchUpStep runs, and it is
        // copied into the result.
        HasRealTimeSyncItems = RealTimeItemsManager.HasRealTimeSyncItems;
        RetainedEarnings = databaseBuildRequest.RetainedEarnings;
    }

    public string BuildDatabaseName => BuildRequest.BuildDatabaseName;

    public Guid BuildID { get; }

    /// <summary>
    /// Opened in PrepareConnections from the sync factory as a separate connection from
    /// SyncDbConnection. It backs the build log destination, the columnstore probe and the
    /// statistics query.
    /// </summary>
    public IWrappedSqlConnection BuildDbConnection { get; internal set; }

    public DateTimeOffset BuildInitiationTimeInSuperUserTz => BuildRequest.BuildInitiationTimeInSuperUserTz;

    public DatabaseBuildRequestType BuildRequestType => BuildRequest.BuildRequestType;

    public DatabaseFeatures DatabaseFeatures => BuildRequest.DatabaseFeatures;

    public string DatabaseTitle => BuildRequest.Database.Title;

    public string DatabaseType { get; set; }

    public bool FinancialStatementsLicence => BuildRequest.FinancialStatementsLicence;

    public bool IsFinanceDatabase => BuildRequest.Database.IsFinance;

    public string LiveDatabaseName => BuildRequest.LiveDatabaseName;

    public TriggerBuildFlagsEnum BuildReasons => BuildRequest.BuildReasons;

    public IWrappedSqlConnection MasterDbConnection { get; private set; }

    public IPhysicalDatabaseSettings PhysicalDatabaseSettings => BuildRequest.PhysicalDatabaseSettings;

    public string QuotedBuildDatabaseName => BuildDatabaseName.QuoteIdentifier();

    public string QuerySqlUserUsername => BuildRequest.QuerySqlUserUsername;

    public TimeSpan SqlCommandTimeoutTimeSpan { get; }

    public List<Statement> Statements => BuildRequest.Statements;

    public IWrappedSqlConnection SyncDbConnection { get; set; }

    /// <summary>
    /// When true, the view strategy may be replaced by the materialisation experiment and the
    /// shrink step is skipped.
    /// </summary>
    private bool IsCloudy => BuildRequest.Organisation.IsCloud;

    private IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory => BuildRequest.SyncSqlConnectionFactory;

    public ViewMaterialisationExperimentService MaterialisationExperimentService { get; set; }

    public IDataItemViewStrategyFactory DataItemViewStrategyFactory { get; set; }

    public IInternalItemContext SyncItemContext => BuildRequest.SyncItemContext;

    private bool LogDataConversionWarnings => BuildRequest.LogDataConversionWarnings;

    public ICommandHandler<BudgetCatchUpCommand> BudgetCatchUpHandler => BuildRequest.BudgetCatchUpHandler;
    public bool IsBFLicenced => BuildRequest.IsBFLicenced;
    public IRealTimeItemsManager RealTimeItemsManager { get; }

    public Maybe<IRetainedEarnings> RetainedEarnings { get; }
    /// <summary>
    /// Once set, CheckAndThrowIfCancelled rethrows this same instance without consulting the token
    /// again.
    /// </summary>
    private OperationCanceledException CachedCancelledException { get; set; }
    private CancellationTokenSource CancellationTokenSource => BuildRequest.CancellationTokenSource;

    /// <summary>
    /// Set by the catch in Execute, by the swap and by the final budget catch-up. The master log
    /// entry for a failed build reports it.
    /// </summary>
    private Exception FailedBuildException { get; set; }

    private IMasterSqlConnectionFactory MasterSqlConnectionFactory => BuildRequest.MasterSqlConnectionFactory;

    private IGuidProvider GuidProvider => BuildRequest.GuidProvider;

    private bool UseABSwap => BuildRequest.UseAbSwap;

    /// <summary>
    /// Handed to every step as its cancellation check. The first cancellation is cached, so all
    /// later calls throw the same exception object.
    /// </summary>
    private void CheckAndThrowIfCancelled()
    {
        if (CachedCancelledException != null)
        {
            throw CachedCancelledException;
        }

        try
        {
            GetCancellationToken().ThrowIfCancellationRequested();
        }
        catch (OperationCanceledException exception)
        {
            CachedCancelledException = exception;
            throw;
        }
    }

    /// <summary>
    /// Chooses by the state of the live database. If it is missing, the build database is renamed
    /// to the live name. If it exists but is not online, it is dropped and then the rename happens.
    /// Otherwise the two are swapped and the build name is dropped afterwards. Any exception is
    /// caught at the bottom instead of escaping, so Execute still reaches the master log and
    /// connection cleanup.
    /// </summary>
    private void DefaultDatabaseSwapMethod(IWrappedSqlConnection syncDbConnection, string liveDatabaseName, string buildDatabaseName)
    {
        try
        {
            if (!syncDbConnection.DatabaseExists(liveDatabaseName))
            {
                syncDbConnection.DatabaseRename(buildDatabaseName, liveDatabaseName);
            }
            else if (!syncDbConnection.DatabaseExistsAndIsOnline(liveDatabaseName))
            {
                syncDbConnection.DatabaseDrop(liveDatabaseName);
                syncDbConnection.DatabaseRename(buildDatabaseName, liveDatabaseName);
            }
            else // we have a valid live and valid build, we need to do the swap properly.
            {
                // With 5 attempts the worst case is four 30-second sleeps, about two minutes,
                // before the fifth failure is wrapped and thrown to the outer catch.
                var maxAttempts = 5;
                for (var attempt = 1; attempt <= maxAttempts; attempt++)
                {
                    try
                    {
                        syncDbConnection.DatabaseSwap(buildDatabaseName, liveDatabaseName);
                        break; // Exit the loop if the swap is successful
                    }
                    catch (Exception ex)
                    {
                        if (attempt == maxAttempts)
                        {
                            Logger.Error(ex, "Database swap for Database {id} - {title} has failed (max retry attempts reached).", DatabaseID, DatabaseTitle);
                            throw new Exception("Exception occurred during database swap", ex); // Rethrow the final exception after the last attempt
                        }
                        Logger.Warn(ex, "Database swap for Database {id} - {title} attempt {attempt}/{maxRetries} has failed.", DatabaseID, DatabaseTitle, attempt, maxAttempts);
                        Thread.Sleep(CREATE_DB_RETRY_INTERVAL_MILLISECONDS);
                    }
                }

                // drop now outdated database
                syncDbConnection.DatabaseDrop(buildDatabaseName, true);
            }
        }
        catch (Exception ex)
        {
            // The failure is recorded rather than rethrown. The success check in Execute's
            // master-log block, which runs after this call, reads BuildStatus.
            BuildStatus = BuildStatus.Failure;
            FailedBuildException = ex;
        }
    }

    /// <summary>
    /// Must run before any step, because the steps and both factory-creation methods read these
    /// connections. It sits outside Execute's try, so an open failure escapes Execute directly.
    /// </summary>
    public void PrepareConnections()
    {
        //Open connections
        MasterDbConnection = MasterSqlConnectionFactory.CreateSqlConnection();
        MasterDbConnection.Open();
        SyncDbConnection = SyncSqlConnectionFactory.CreateSqlConnection();
        SyncDbConnection.Open();
        BuildDbConnection = SyncSqlConnectionFactory.CreateSqlConnection();
        BuildDbConnection.Open();
    }

    /// <summary>
    /// True only for finance databases that also have the load-optimisation feature flag on.
    /// </summary>
    public bool RequiresFinancialDatabaseLoadOptimisation()
    {
        return IsFinanceDatabase && DatabaseFeatures.EtlEnableFinancialDatabaseLoadOptimization;
    }

    /// <summary>
    /// Parses the database's configured strategy, falling back to NO_ACTION when parsing yields no
    /// value. For cloud organisations the experiment service may choose a different strategy.
    /// </summary>
    public void CreateDataItemViewStrategyFactory(IBuildLogger buildLogger)
    {
        var buildSchemaRepository = new BuildSchemaRepository(BuildDbConnection, SqlCommandTimeoutTimeSpan);
        var syncSchemaRepository = new SyncSchemaRepository(SyncDbConnection, SqlCommandTimeoutTimeSpan);

        var requestedBuildViewsStrategy = BuildViewsStrategy.Create(BuildRequest.Database.BuildViewsStrategy).GetValueOrDefault(BuildViewsStrategy.NO_ACTION);
        var buildViewsStrategy =
            IsCloudy
                ? DecideBuildViewStrategy(requestedBuildViewsStrategy)
                : requestedBuildViewsStrategy;
        BuildTrace.BuildViewsStrategy = buildViewsStrategy;
        // Execute's success path reads this flag to decide whether to ask the experiment service
        // for a winning strategy.
        BuildTrace.BuildViewsStrategyWasExperimental = buildViewsStrategy != requestedBuildViewsStrategy;
        DataItemViewStrategyFactory = new DataItemViewStrategyFactory(syncSchemaRepository, buildSchemaRepository, buildViewsStrategy, DatabaseFeatures, BuildTrace, Timings, buildLogger, IsCloudy);
    }

    /// <summary>
    /// Also creates MaterialisationExperimentService. The success path in Execute uses that
    /// instance whenever the strategy was marked experimental. The clock carries the UTC offset of
    /// the build's initiation time.
    /// </summary>
    private BuildViewsStrategy DecideBuildViewStrategy(BuildViewsStrategy currentBuildViewsStrategy)
    {
        MaterialisationExperimentService = new ViewMaterialisationExperimentService();
        var clock = new OffsetSystemClock(BuildInitiationTimeInSuperUserTz.Offset);
        var buildHistory = BuildRequest.LogBuildContext.GetBuildHistory(DatabaseID);
        return MaterialisationExperimentService.DecideBuildViewStrategy((Guid)BuildRequest.Organisation.ID, DatabaseID, clock, buildHistory, currentBuildViewsStrategy, BuildRequestType);
    }

    /// <summary>
    /// The result starts as Failure and gets its real status from BuildStatus in the finally block.
    /// Statistics, the final build log, the master log and connection cleanup run whether the steps
    /// succeeded, failed or were cancelled.
    /// </summary>
    public override DatabaseBuildResult Execute()
    {
        Timings.StartBuild();

        PrepareConnections();
        Logger buildLogs = null;
        IDataItemViewManager dataItemViewManager = null;
        var buildResult = new DatabaseBuildResult(Timings, BuildTrace)
        {
            Status = BuildStatus.Failure
        };
        try
        {
            var createDatabaseStep = new CreateDatabaseStep(this, GuidProvider, TimeSpan.FromMilliseconds(CREATE_DB_RETRY_INTERVAL_MILLISECONDS), null, CheckAndThrowIfCancelled);
            try
            {
                createDatabaseStep.Execute();
                // The build log writes into the newly created build database, so it can only exist
                // after the create step. A failure before this point leaves buildLogs null.
                buildLogs = new Logger(new BuildLogDestination(BuildDbConnection));
                CreateDataItemViewStrategyFactory(buildLogs);
                buildLogs.Log(new LogEntry("BUILD", DatabaseContext.VERIFICATION, "Beginning database verification..."), true);
                var buildOptimisationMessage = DatabaseFeatures.EnableQuickerDatabaseBuilds ?
                        $"Database out of date because of {BuildReasons}." :
                        "Database build optimisation is not enabled for this organisation.";
                buildLogs.Log(new LogEntry("BUILD", DatabaseContext.VERIFICATION, buildOptimisationMessage), true);
                createDatabaseStep.AddStepSummaryLogTo(buildLogs);
            }
            catch (Exception)
            {
                // No build log exists yet when creation fails. The step summary therefore goes to
                // the master log through a separate Failure result, and the exception is rethrown
                // to the outer catch.
                var log = new Logger(new MasterBuildLogDestination(this, new DatabaseBuildResult(Timings, BuildTrace) { Status = BuildStatus.Failure }));
                createDatabaseStep.AddStepSummaryLogTo(log);
                throw;
            }

            // Checked before any data is loaded, so a server without columnstore support fails the
            // build early.
            CheckCSIAvailable(buildLogs);

            if (IsFinanceDatabase)
            {
                new FinanceStep(this, buildLogs, CheckAndThrowIfCancelled).Execute();
            }

            new ValidationStep(this, buildLogs, CheckAndThrowIfCancelled).Execute();
            new MetadataStep(this, buildLogs, CheckAndThrowIfCancelled).Execute();
            new PeriodTablesStep(this, buildLogs, CheckAndThrowIfCancelled).Execute();

            Timings.StartDimensionLoad();
            // Built only after CreateDataItemViewStrategyFactory, whose factory it wraps. It is
            // kept in a local so the finally block can drop its views even after a failure.
            dataItemViewManager = CreateDataItemViewManager();
            new DataItemsViewsStep(this, dataItemViewManager, Timings, buildLogs, CheckAndThrowIfCancelled).Execute();

            buildLogs.Log(new LogEntry("INFO", "Data Item", LogDataConversionWarnings ? "Conversion warnings are enabled." : "Conversion warnings are not enabled."), true);
            // When conversion warnings are off, a no-op reporter is given to the dimension and
            // stream steps instead.
            IDataItemErrorReporter dataItemErrorReporter =
                LogDataConversionWarnings
                    ? new DataItemErrorReporter(SyncDbConnection, BuildDbConnection, SyncItemContext, buildLogs, SqlCommandTimeoutTimeSpan, dataItemViewManager)
                    : new NoOpDataItemErrorReporter();

            // These two steps are not executed here. They are handed to DimensionsStep.
            var currentDateFinancialYearStartingStep = new DimensionSuppressionStep(this, buildLogs);
            var createDimensionTableStep = new CreateDimensionTableStep(this, buildLogs, CheckAndThrowIfCancelled);
            var dimensionsStep = new DimensionsStep(this,
                dataItemViewManager,
                dataItemErrorReporter,
                currentDateFinancialYearStartingStep,
                createDimensionTableStep,
                buildLogs,
                CheckAndThrowIfCancelled);
            dimensionsStep.Execute();
            // The warning flags are combined with OR, so once true they stay true. For example,
            // dimensions reporting true and streams reporting false leaves HasDataWarnings true.
            if (dimensionsStep.HasDataWarnings.HasValue)
            {
                HasDataWarnings |= dimensionsStep.HasDataWarnings.Value;
            }

            Timings.EndDimensionLoad();
            new PostProcessIncludeAsPropertyStep(this, buildLogs, CheckAndThrowIfCancelled).Execute();
            Timings.StartStreamLoad();


            var streamsStep = StreamsStep.Create(this, dataItemViewManager, dataItemErrorReporter, buildLogs, CheckAndThrowIfCancelled);
            streamsStep.Execute();
            if (streamsStep.HasDataWarnings.HasValue)
            {
                HasDataWarnings |= streamsStep.HasDataWarnings.Value;
            }

            Timings.EndStreamLoad();
            new StreamMeasureStep(this, buildLogs, CheckAndThrowIfCancelled).Execute();
            new StreamDimensionStep(this, buildLogs, CheckAndThrowIfCancelled).Execute();
            new ReconcilePeriodTablesStep(this, buildLogs, CheckAndThrowIfCancelled).Execute();

            Timings.StartSummarisation();
            new SummariseStep(this, buildLogs, CheckAndThrowIfCancelled).Execute();
            new StreamStatisticsGenerationStep(this, buildLogs, CheckAndThrowIfCancelled).Execute();
            Timings.EndSummarisation();

            new OptionsStep(this, buildLogs, CheckAndThrowIfCancelled).Execute();

            // Skipped for cloud organisations and whenever the IgnoreShrinkDatabaseStep feature is
            // set.
            if (!IsCloudy && !DatabaseFeatures.IgnoreShrinkDatabaseStep)
            {
                new ShrinkDatabaseStep(this, buildLogs, CheckAndThrowIfCancelled).Execute();
            }

            new BudgetCatchUpStep(this, buildLogs, CheckAndThrowIfCancelled).Execute();
            if (HasRealTimeSyncItems)
            {
                new RealTimeCatchUpStep(this, buildLogs, CheckAndThrowIfCancelled).Execute();
            }

            // The last step. BuildStatus becomes Success only after every earlier step has
            // returned without throwing.
            new AddQuerySqlUserStep(this, buildLogs, CheckAndThrowIfCancelled).Execute();

            BuildStatus = BuildStatus.Success;
        }
        catch (Exception ex)
        {
            // The cancellation state is checked rather than the exception type. Any exception
            // thrown after the token is cancelled is therefore recorded as Cancelled, with no
            // FailedBuildException.
            if (IsCancellationRequested())
            {
                BuildStatus = BuildStatus.Cancelled;
            }
            else
            {
                // A StepException is replaced by its InnerException, so the stored and logged
                // exception is the underlying cause.
                var exception = ex is StepException stepException ? ex.InnerException : ex;
                FailedBuildException = exception;
                BuildStatus = BuildStatus.Failure;
                Logger.Error(exception, "An exception occurred building Database: {id} - {title}.", DatabaseID, DatabaseTitle);
            }
        }
        finally
        {
            buildResult.Status = BuildStatus;
            buildResult.FirstStreamMaxDate = FirstStreamMaxDate;
            buildResult.HasDataWarnings = HasDataWarnings;
            buildResult.HasRealTimeSyncItems = HasRealTimeSyncItems;

            try
            {
                // Null when the build failed before the view manager was created.
                dataItemViewManager?.TryDropViews();
                Timings.EndBuild();
                // Measured on the build database before any swap.
                buildResult.Statistics = CalculateBuildStatistics(BuildDbConnection);
                FinalBuildLog(buildLogs);

                if (BuildStatus == BuildStatus.Success)
                {
                    // pause for 4 seconds to ensure stream statistics have updated
                    Thread.Sleep(4000);
                    // Runs only on success. A failure here sets BuildStatus to Failure, which
                    // prevents the swap below.
                    FinalBudgetStreamCatchUp(buildResult.Statistics);
                }

                // With UseABSwap on, this method leaves the build and live databases as they are.
                if (BuildStatus == BuildStatus.Success && !UseABSwap)
                {
                    DefaultDatabaseSwapMethod(SyncDbConnection, LiveDatabaseName,
                        BuildDatabaseName);
                }
            }
            finally
            {
                // The inner finally ensures the master log entry and connection cleanup happen
                // even if view dropping, statistics, logging or the swap throw.
                var log = new Logger(new MasterBuildLogDestination(this, buildResult));
                if (BuildStatus == BuildStatus.Success)
                {
                    var successLogEntry = new LogEntry("BUILD",
                        "Complete",
                        null);

                    log.Log(successLogEntry, true);

                    // Only a strategy that differs from the requested one asks the experiment
                    // service to pick a winner from the build history. The choice is returned on
                    // the result.
                    if (BuildTrace.BuildViewsStrategyWasExperimental)
                    {
                        var buildHistory = BuildRequest.LogBuildContext
                            .GetBuildHistory(DatabaseID);
                        var updatedBuildViewsStrategy = MaterialisationExperimentService.ChooseWinningStrategy(
                            BuildTrace.BuildViewsStrategy, Timings, buildHistory);
                        buildResult.UpdatedBuildViewsStrategy = updatedBuildViewsStrategy;
                    }
                }
                else if (BuildStatus == BuildStatus.Cancelled)
                {
                    log.Log(new LogEntry("ERROR", "Failed", $"{BuildStatus.Cancelled}"), true);
                }
                else
                {
                    log.Log(new LogEntry("ERROR", "Failed", null, exception: FailedBuildException), true);
                }

                // Runs last because the master log destination and the earlier steps may still
                // need the connections.
                CleanUpConnections();
            }
        }

        return buildResult;
    }

    /// <summary>
    /// The EnableBuildViewInlineSql feature chooses between the inline-SQL manager and the view
    /// manager, which also gets the sync database name.
    /// </summary>
    public IDataItemViewManager CreateDataItemViewManager()
    {
        IDataItemViewManager dataItemViewManager;
        if (!DatabaseFeatures.EnableBuildViewInlineSql)
        {
            dataItemViewManager = new DataItemViewManager(
                DataItemViewStrategyFactory,
                SyncDbConnection.DatabaseName);
        }
        else
        {
            dataItemViewManager = new DataItemInlineSqlManager(DataItemViewStrategyFactory);
        }

        return dataItemViewManager;
    }

    public CancellationToken GetCancellationToken()
    {
        // Falls back to CancellationToken.None when the request has no token source, so the build
        // can never be cancelled.
        return CancellationTokenSource?.Token ?? CancellationToken.None;
    }

    /// <summary>
    /// Converts the throwing check into a bool. Because it calls the same method, it also caches
    /// the cancellation exception.
    /// </summary>
    public bool IsCancellationRequested()
    {
        try
        {
            CheckAndThrowIfCancelled();
        }
        catch (OperationCanceledException)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Acts only when the project option IndexingType parses to ColumnStore. An unknown value makes
    /// Enum.Parse throw, which fails the build. The probe creates a scratch table and a columnstore
    /// index on it in the build database. A failure is logged to the build log and rethrown, and
    /// the table is dropped in every case.
    /// </summary>
    private void CheckCSIAvailable(Logger buildLogs)
    {
        if (Project.Options.ContainsKey("IndexingType") && (SummaryType)Enum.Parse(typeof(SummaryType), Project.Options["IndexingType"]) == SummaryType.ColumnStore)
        {
            try
            {
                BuildDbConnection.ExecuteSqlCommand("create table [temp_csi] ( tempName bit );");
                BuildDbConnection.ExecuteSqlCommand("create columnstore index temp_idx2 on [temp_csi] (tempName)");
            }
            catch (Exception)
            {
                const string message = "ColumnStore indexing is not supported";
                buildLogs.Log(new LogEntry("ERROR", "Validation", message), true);
                throw;
            }
            finally
            {
                BuildDbConnection.ExecuteSqlCommand(" drop table [temp_csi] ");
            }
        }
    }

    /// <summary>
    /// Each connection is disposed with a null check before disposal.
    /// </summary>
    private void CleanUpConnections()
    {
        //Close Db Connections
        MasterDbConnection?.Dispose();
        BuildDbConnection?.Dispose();
        SyncDbConnection?.Dispose();
    }

    /// <summary>
    /// Runs the budget catch-up command against the build database name before any swap. Errors are
    /// recorded as a failure and logged rather than thrown, so Execute's finally block continues.
    /// </summary>
    private void FinalBudgetStreamCatchUp(DatabaseBuildStatistics stats)
    {
        try
        {
            BudgetCatchUpHandler.Handle(new BudgetCatchUpCommand
            {
                BuildProject = Project,
                BuildDatabaseName = BuildDatabaseName,
                DatabaseID = DatabaseID
            });

            //fix the Database.StreamCount storage field
            stats.StreamCount = Project.Streams.Count;
        }
        catch (Exception ex)
        {
            BuildStatus = BuildStatus.Failure;
            FailedBuildException = ex;
            Logger.Error(ex, "Error performing final budget stream catch up for Database: {id} - {title}.", DatabaseID, DatabaseTitle);
        }
    }

    /// <summary>
    /// Writes to the build database log only on success or cancellation. Failures are reported only
    /// through the master log entry in Execute.
    /// </summary>
    private void FinalBuildLog(Logger buildLogs)
    {
        if (BuildStatus == BuildStatus.Success)
        {
            // A missing total build time is logged as zero.
            var finalLogEntry = new LogEntry("BUILD", "Complete", "{0} taken to complete the Build.", duration: Timings.TotalBuildTime.GetValueOrDefault(TimeSpan.Zero));
            buildLogs.Log(finalLogEntry, true);
        }
        else if (BuildStatus == BuildStatus.Cancelled)
        {
            var logEntry = new LogEntry("BUILD", "Cancelled", "Build cancelled.");

            // buildLogs can potentially be null if build is cancelled while creating the database.
            buildLogs?.Log(logEntry, true);
        }
    }
}
