/*
 * Runs a sync of one data source against one or more service tables by splitting the data source's
 * iterations into groups that share a resolved service URL and table name. StartAsync builds those
 * groups and checks them for duplicate client item names. For each group it then creates a source
 * syncer, prepares it once, runs each of the group's iterations with that iteration's parameters,
 * and completes it in a finally block. Source syncer events are folded into overall progress and
 * raised again as this class's events on the UI task scheduler. An internal event bus routes
 * action messages and API events to logging handlers, whose logger is switched for each group.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Client.Events;
using Dorlavex.Sync.Client.ParametersProvider;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared;
using Shared.EventBus;
using Shared.Logging.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client
{
    public class DataSourceSyncer
    {
        #region events

        public event EventHandler Cancelled;
        public event EventHandler Completed;
        public event EventHandler<StringArg> CurrentActionChanged;
        public event EventHandler<DoubleArg> CurrentActionProgressChanged;
        public event EventHandler CurrentActionProgressIsIndeterminate;
        public event EventHandler<NullableIntArg> CurrentItemIndexChanged;
        public event EventHandler<NullableIntArg> CurrentIterationIndexChanged;
        public event EventHandler<NullableIntArg> CurrentDataSourceIndexChanged;
        public event EventHandler<ExceptionArg> ExceptionOccurred;
        public event EventHandler<DoubleArg> OverallProgressChanged;
        public event EventHandler<DateTimeArg> ServiceIsUnavailable;
        /// <summary>
        /// Hands the event's current invocation list to the delegating handler at the moment it is
        /// asked for, so subscribers added after construction are still reached.
        /// </summary>
        private EventHandler<StringArg> GetCurrentActionChangedHandlers()
        {
            return CurrentActionChanged;
        }

        /// <summary>
        /// Read at handle time by the UI notification handler, for the same reason as the getter
        /// above.
        /// </summary>
        private EventHandler<DateTimeArg> GetCurrentServiceIsUnavailableHandlers()
        {
            return ServiceIsUnavailable;
        }
        #endregion events

        public DataSourceSyncer(
            IDataSource dataSource,
            ILogger logger,
            IParametersProvider parametersProvider,
            TaskScheduler uiTaskScheduler,
            ISyncClientInfo syncClientInfo,
            ServiceSourceConfig sessionServiceSourceConfig,
            ISourceSyncerFactory sourceSyncerFactory)
        {
            SyncClientInfo = syncClientInfo;
            DataSource = dataSource;
            UiTaskScheduler = uiTaskScheduler;
            ProgramLogger = logger;
            ParametersProvider = parametersProvider;
            SessionServiceSourceConfig = sessionServiceSourceConfig;
            // Created before the handlers below because the current-action and service-unavailable
            // handlers dispatch through it.
            TaskBasedDispatcher = new TaskBasedDispatcher(UiTaskScheduler);

            SourceSyncerFactory = sourceSyncerFactory;

            CurrentActionChangedDelegatingHandler = new CurrentActionChangedDelegatingHandler(GetCurrentActionChangedHandlers, TaskBasedDispatcher, ProgramLogger);
            ApiMethodAttemptExceptionOccurredEventLoggingHandler = new ApiMethodAttemptExceptionOccurredEventHandler(ProgramLogger);
            ApiMethodCalledEventLoggingHandler = new ApiMethodCalledEventHandler(ProgramLogger);
            ApiErrorResponseEventLoggingHandler = new ApiErrorResponseEventHandler(ProgramLogger);
            ServiceStatusChangedEventLoggingHandler = new ServiceStatusChangedEventHandler(ProgramLogger);
            // Must come last: the bus subscribes the handler properties assigned just above, which
            // would otherwise still be null.
            EventBus = CreateEventBusWithHandlers();
        }

        /// <summary>
        /// Set at the start of each group to the number of iterations in that group.
        /// </summary>
        public int CurrentDataSourceIterationsCount { get; set; }
        /// <summary>
        /// Total item count taken from the latest item-index event; null until one arrives, or when
        /// the source syncer reports a null total.
        /// </summary>
        public int? ClientItemsCount { get; private set; }
        public int DataSourceIterationsCount => DataSourceIterations.Count();
        /// <summary>
        /// Filled by PopulateIterationsToRun, so StartAsync must have run before
        /// DataSourceIterationsCount or TotalIterationsCount is read.
        /// </summary>
        private List<IGrouping<(Uri serviceUrl, string tableName), Iteration>> DataSourceIterations { get; set; } //At the moment, multiple Iterations can point to different serviceUrl and tableName. Now that we need to import data source in a loop, use this instead of 'SessionServiceSourceConfig.ServiceUrl + SessionServiceSourceConfig.SourceName'.

        /// <summary>
        /// Iterations across all groups, used as the divisor for overall progress; for example,
        /// groups of 3 and 1 iterations give 4.
        /// </summary>
        private int TotalIterationsCount => DataSourceIterations.Sum(dsi => dsi.AsEnumerable().Count());
        private IDataSource DataSource { get; }
        private ServiceSourceConfig SessionServiceSourceConfig { get; }
        private TaskScheduler UiTaskScheduler { get; }
        private ITaskBasedDispatcher TaskBasedDispatcher { get; }
        private IParametersProvider ParametersProvider { get; }
        private ISyncClientInfo SyncClientInfo { get; }
        private ILogger ProgramLogger { get; }
        private IEventBus EventBus { get; }
        private ISourceSyncerFactory SourceSyncerFactory { get; }
        private SourceSyncerStatus Status { get; set; }
        /// <summary>
        /// Collected from caught exceptions and from source syncer exception events; only the first
        /// one is reported at the end of the run.
        /// </summary>
        private List<Exception> Errors { get; set; }

        /// <summary>
        /// Running overall percentage, reset to 0 for each run and raised by per-iteration shares
        /// in SourceSyncer_ProgressChanged.
        /// </summary>
        private double OverallProgressCumulative { get; set; }
        /// <summary>
        /// Returns Completed, Cancelled or Failed; Syncing is never returned because the finally
        /// block turns a run still marked Syncing into Completed.
        /// </summary>
        public async Task<SourceSyncerStatus> StartAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                // Reset on each call so errors and status from an earlier run on this instance do
                // not carry into this one.
                Errors = new List<Exception>();
                Status = SourceSyncerStatus.Syncing;

                PopulateIterationsToRun();

                OverallProgressCumulative = 0;
                OnProgressChangedEvent(OverallProgressCumulative);

                // Validation covers every group before any group is prepared, so a duplicate name
                // stops the whole run; the thrown exception reaches the general catch and sets
                // Failed.
                foreach (var dataSourceGroup in DataSourceIterations)
                {
                    ValidateClientItems(DataSource, dataSourceGroup);
                }

                // True when either the configured service URL or the source name has parameters,
                // as judged by HasParameters, meaning groups can resolve to different targets.
                var serviceSourceIsParameterized = AbstractParametersProvider.HasParameters(SessionServiceSourceConfig.ServiceUrl) || AbstractParametersProvider.HasParameters(SessionServiceSourceConfig.SourceName);
                if (serviceSourceIsParameterized)
                {
                    // this.DataSource is shared across all SourceSyncers(iteration using different parameters per iteration)
                    // so each iteration needs to clear the datasource's cached MD5s so it gets fresh MD5s
                    // also note that this won't run if the data source settings aren't parameterized because
                    // this->DataSource is shared with the ConnectionTestForm which we don't want to cause a re-connect again.
                    this.DataSource.ClearMD5s();
                }

                int dataSourceIx = 0;
                foreach (var dataSourceGroup in DataSourceIterations)
                {
                    // Cancellation is checked here only between groups; inside a group it depends
                    // on the source syncer and its Cancelled event.
                    cancellationToken.ThrowIfCancellationRequested();

                    // Indexes are 0-based and raised before the increment; the null sent after the
                    // loop signals that no source is current.
                    OnCurrentDataSourceIndexChangedEvent(dataSourceIx++);
                    CurrentDataSourceIterationsCount = dataSourceGroup.AsEnumerable().Count();

                    var (serviceUrl, tableName) = dataSourceGroup.Key;
                    // Each group gets its own composite logger, so program logging continues while
                    // the ServiceLogger collects this group's entries for CompleteAsync.
                    var logger = new CompositeLogger();
                    var serviceLogger = new ServiceLogger();
                    logger.AddLogger(ProgramLogger);
                    logger.AddLogger(serviceLogger);

                    // The using declaration disposes the syncer at the end of each pass of the
                    // loop, after CompleteAsync has run in the inner finally.
                    using var sourceSyncer = SourceSyncerFactory.CreateSourceSyncer(DataSource, logger, UiTaskScheduler, SyncClientInfo, SessionServiceSourceConfig, EventBus, !serviceSourceIsParameterized, cancellationToken);
                    // Points every bus logging handler at this group's logger, so API events
                    // raised during the group also reach its ServiceLogger.
                    SetSourceLogger(logger);
                    EventBus.NotifyCurrentActionChanged($"Starting standard sync process for source '{tableName}' to service '{serviceUrl}'.");

                    try
                    {
                        // A new syncer is created for each group, so these subscriptions are made
                        // again each time and end with the disposed instance.
                        sourceSyncer.Cancelled += SourceSyncer_Cancelled;
                        sourceSyncer.ProgressChanged += SourceSyncer_ProgressChanged;
                        sourceSyncer.ExceptionOccurred += SourceSyncer_ExceptionOccurred;
                        sourceSyncer.CurrentItemIndexChanged += SourceSyncer_CurrentItemIndexChanged;
                        sourceSyncer.CurrentActionProgressChanged += SourceSyncer_CurrentActionProgressChanged;
                        sourceSyncer.CurrentActionProgressIsIndeterminate += SourceSyncer_CurrentActionProgressIsIndeterminate;

                        var prepareResult = await sourceSyncer.PrepareAsync(serviceUrl, tableName);

                        // Iterations run only when preparation reports Syncing; any other result
                        // goes straight to CompleteAsync.
                        if (prepareResult == SourceSyncerStatus.Syncing)
                        {
                            int iterationIx = 0;
                            foreach (var iteration in dataSourceGroup)
                            {
                                // The iteration index is 0-based within the group, while the
                                // messages show Sequence + 1, so the first iteration of the source
                                // appears as (1).
                                OnCurrentIterationIndexChangedEvent(iterationIx++);
                                EventBus.NotifyCurrentActionChanged($"Starting iteration '{iteration.Name}({iteration.Sequence + 1})'.");
                                await sourceSyncer.StartAsync(GetCompositeParametersProviderForIteration(iteration));
                                EventBus.NotifyCurrentActionChanged($"Iteration '{iteration.Name}({iteration.Sequence + 1})' complete.");
                            }
                            OnCurrentIterationIndexChangedEvent(null);
                        }

                    }
                    finally
                    {
                        // Runs whether the iterations finished, threw or were cancelled, and
                        // receives the ServiceLogger that gathered this group's entries.
                        await sourceSyncer.CompleteAsync(serviceLogger);
                    }
                }
                OnCurrentDataSourceIndexChangedEvent(null);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is not added to Errors, so ExceptionOccurred fires after a cancel
                // only if an earlier error was recorded.
                Status = SourceSyncerStatus.Cancelled;
            }
            catch (Exception exception)
            {
                HandleException(exception);
            }
            finally
            {
                // Only the first collected error is sent, and this dispatch is awaited rather than
                // fire-and-forget. Completed fires only when no failure or cancellation has
                // changed the status.
                if (Errors.Any())
                    await TaskBasedDispatcher.DispatchAsync(ExceptionOccurred, new ExceptionArg(Errors.First()));
                if (Status == SourceSyncerStatus.Syncing)
                    HandleCompleted();
            }
            return Status;
        }

        private void PopulateIterationsToRun()
        {
            int idx = 0;
            // Sequence is the position in the full Iterations list, set before filtering, so a
            // selected subset keeps its original numbers; for example, the third iteration is
            // shown as (3) even when it runs alone.
            this.DataSource.Iterations?.ForEach(itr =>
            {
                itr.Sequence = idx++;
            });

            // In SelectedOnly mode the selected iterations run; if none is selected, or Iterations
            // is null, one parameterless Iteration runs instead. In any other mode the enabled
            // iterations run, which gives no groups at all when a non-empty list has no enabled
            // entry. A null or empty list again yields one parameterless Iteration.
            var allIterationsToRun = (this.DataSource.IterationsRunMode == "SelectedOnly")
                ? this.DataSource.Iterations?.Where(iteration => iteration.IsSelected).Count() > 0
                    ? this.DataSource.Iterations.Where(iteration => iteration.IsSelected)
                    : new List<Iteration>()
                        {
                            new Iteration
                            {
                                Parameters = new List<Parameter>(),
                            }
                        }
                : this.DataSource.Iterations?.Count > 0
                    ? this.DataSource.Iterations.Where(iteration => iteration.IsEnabled).ToList()
                    : new List<Iteration>()
                        {
                            new Iteration
                            {
                                Parameters = new List<Parameter>(),
                            }
                        }
            ;
            // Groups by the service URL and table name after each iteration's parameters are
            // applied. URLs compare with Uri equality and table names ignore case, so 'Orders' and
            // 'ORDERS' share one group and one source syncer. A resolved URL that is not a valid
            // absolute URI throws here, inside StartAsync's try, and fails the run.
            DataSourceIterations = allIterationsToRun
                .GroupBy(iteration =>
                {
                    var parametersProvider = GetCompositeParametersProviderForIteration(iteration);
                    var serviceUrl = new Uri(parametersProvider.ApplyParameters(SessionServiceSourceConfig.ServiceUrl));
                    var tableName = parametersProvider.ApplyParameters(SessionServiceSourceConfig.SourceName);
                    return (serviceUrl, tableName);
                }, new Utilities.TupleComparer<Uri, string>(EqualityComparer<Uri>.Default, StringComparer.InvariantCultureIgnoreCase))
                .ToList();
        }

        private void ValidateClientItems(IDataSource dataSource, IEnumerable<Iteration> iterations)
        {
            //// Get items in Data Sources that have duplicate Client Item Names
            var duplicatesInDataSources = DataSourceIterations
                .Select(group => (group.Key,
                    duplicates: group.SelectMany(iteration =>
                    {
                        dataSource.UpdateChildren(ProgramLogger, GetCompositeParametersProviderForIteration(iteration));
                        return dataSource.GetAllClientItems(GetCompositeParametersProviderForIteration(iteration));
                    }).DuplicateNames()))
                .Where(group => group.duplicates.Any())
                .Select(group => $"{group.Key}:{{{string.Join(", ", group.duplicates)}}}")
            ;
            if (duplicatesInDataSources.Any())
                throw new InvalidOperationException("Data Source Items with duplicate names exist: " + string.Join(", ", duplicatesInDataSources) + ".");
        }

        /// <summary>
        /// Built fresh on each call; it combines the iteration's own parameters with the shared
        /// provider and is used both for grouping and for running the iteration.
        /// </summary>
        private IParametersProvider GetCompositeParametersProviderForIteration(Iteration iteration)
        {
            return new CompositeParametersProvider(new InstanceParametersProvider(iteration), ParametersProvider);
    }

        /// <summary>
        /// Records the exception without throwing; StartAsync's finally later reports the first one
        /// recorded.
        /// </summary>
        private void HandleException(Exception exception)
        {
            Status = SourceSyncerStatus.Failed;
            Errors.Add(exception);
        }

        /// <summary>
        /// Forces both progress values to 100, whatever the accumulated shares reached, before
        /// announcing completion.
        /// </summary>
        private void HandleCompleted()
        {
            Status = SourceSyncerStatus.Completed;
            OnCurrentActionProgressChangedEvent(100);
            OnProgressChangedEvent(100);
            EventBus.NotifyCurrentActionChanged("Complete.");
            OnCompletedEvent();
        }

        private void SourceSyncer_Cancelled(object sender, EventArgs e)
        {
            OnCancelledEvent();
        }
        private void SourceSyncer_ProgressChanged(object sender, DoubleArg e)
        {
            // Each iteration counts for an equal share: with 4 iterations in total, a reported
            // value of 20 adds 5 to the overall percentage.
            OverallProgressCumulative += e.Value / TotalIterationsCount;
            OnProgressChangedEvent(OverallProgressCumulative);
        }
        private void SourceSyncer_ExceptionOccurred(object sender, ExceptionArg e)
        {
            HandleException(e.Value);
        }
        private void SourceSyncer_CurrentItemIndexChanged(object sender, NullableIntPairArg e)
        {
            OnCurrentItemIndexChangedEvent(e.Value);
        }
        private void SourceSyncer_CurrentActionProgressChanged(object sender, DoubleArg e)
        {
            OnCurrentActionProgressChangedEvent(e.Value);
        }
        private void SourceSyncer_CurrentActionProgressIsIndeterminate(object sender, EventArgs e)
        {
            OnCurrentActionProgressIsIndeterminateEvent();
        }
        /// <summary>
        /// Posted to the UI scheduler without awaiting, like the other On...Event helpers below.
        /// </summary>
        private void OnProgressChangedEvent(double percentage)
        {
            TaskBasedDispatcher.DispatchAndForget(OverallProgressChanged, new DoubleArg(percentage));
        }

        private void OnCurrentDataSourceIndexChangedEvent(int? index)
        {
            TaskBasedDispatcher.DispatchAndForget(CurrentDataSourceIndexChanged, new NullableIntArg(index));
        }
        private void OnCurrentIterationIndexChangedEvent(int? index)
        {
            TaskBasedDispatcher.DispatchAndForget(CurrentIterationIndexChanged, new NullableIntArg(index));
        }


        private void OnCompletedEvent()
        {
            TaskBasedDispatcher.DispatchAndForget(Completed);
        }

        /// <summary>
        /// After dispatching Cancelled it throws OperationCanceledException from inside the source
        /// syncer's event. When that exception surfaces through the awaited syncer call,
        /// StartAsync's catch marks the run Cancelled.
        /// </summary>
        private void OnCancelledEvent()
        {
            TaskBasedDispatcher.DispatchAndForget(Cancelled);
            throw new OperationCanceledException();
        }

        private void OnCurrentActionProgressChangedEvent(double percentage)
        {
            TaskBasedDispatcher.DispatchAndForget(CurrentActionProgressChanged, new DoubleArg(percentage));
        }

        /// <summary>
        /// Keeps the total for ClientItemsCount and forwards only the current index to subscribers.
        /// </summary>
        private void OnCurrentItemIndexChangedEvent((int? current, int? total) pair)
        {
            ClientItemsCount = pair.total;
            TaskBasedDispatcher.DispatchAndForget(CurrentItemIndexChanged, new NullableIntArg(pair.current));
        }

        private void OnCurrentActionProgressIsIndeterminateEvent()
        {
            TaskBasedDispatcher.DispatchAndForget(CurrentActionProgressIsIndeterminate);
        }

        private CurrentActionChangedDelegatingHandler CurrentActionChangedDelegatingHandler { get; }
        private ApiMethodAttemptExceptionOccurredEventHandler ApiMethodAttemptExceptionOccurredEventLoggingHandler { get; }
        private ApiMethodCalledEventHandler ApiMethodCalledEventLoggingHandler { get; }
        private ApiErrorResponseEventHandler ApiErrorResponseEventLoggingHandler { get; }
        private ServiceStatusChangedEventHandler ServiceStatusChangedEventLoggingHandler { get; }
        /// <summary>
        /// Called once for each group so the bus handlers log to that group's composite logger.
        /// </summary>
        private void SetSourceLogger(ILogger logger)
        {
            CurrentActionChangedDelegatingHandler.Logger = logger;
            ApiMethodAttemptExceptionOccurredEventLoggingHandler.Logger = logger;
            ApiMethodCalledEventLoggingHandler.Logger = logger;
            ApiErrorResponseEventLoggingHandler.Logger = logger;
            ServiceStatusChangedEventLoggingHandler.Logger = logger;
        }
        /// <summary>
        /// ServiceStatusChangedEvent has two subscribers: one writes the change to the log and the
        /// other raises ServiceIsUnavailable to UI subscribers.
        /// </summary>
        private EventBus CreateEventBusWithHandlers()
        {
            var eventBus = new EventBus();
            eventBus.Subscribe<CurrentActionChangedEvent>(CurrentActionChangedDelegatingHandler);
            eventBus.Subscribe<ApiMethodAttemptExceptionOccurredEvent>(ApiMethodAttemptExceptionOccurredEventLoggingHandler);
            eventBus.Subscribe<ApiMethodCalledEvent>(ApiMethodCalledEventLoggingHandler);
            eventBus.Subscribe<ApiErrorResponseEvent>(ApiErrorResponseEventLoggingHandler);
            eventBus.Subscribe<ServiceStatusChangedEvent>(ServiceStatusChangedEventLoggingHandler);
            eventBus.Subscribe<ServiceStatusChangedEvent>(new ServiceStatusChangedUINotificationEventHandler(GetCurrentServiceIsUnavailableHandlers, TaskBasedDispatcher));
            return eventBus;
        }
    }
}
