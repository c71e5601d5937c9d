/*
 * Processes a source in two phases. First, under a synchronisation lock keyed by the message's
 * entity ID, it runs pre-processing checks with a one-based attempt number and loads the task. It
 * then aborts, cancels the task, hands off to the coordination queue, requeues itself, or marks
 * the task Processing and releases the lock. Second, outside the lock and with a heartbeat
 * running, it runs the process-source command, reloads the task and requires it to still be
 * Processing. Finally it sends a completion message to the coordination queue.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MassTransit;
using NLog;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Configuration;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Processing.PreProcess;
using Dorlavex.Sync.Processing.Scheduling;
using Dorlavex.Sync.Processing.Settings;
using Dorlavex.Sync.Processing.Source;
using Dorlavex.Sync.Processing.Util;
using Dorlavex.Sync.Server;
using Shared.CQS;
using Shared.DateTimeProvider;
using Shared.EF.Context;
using Shared.EF.Transactions;
using Shared.Transactions;

namespace Dorlavex.Sync.Processing.Consumers
{
	internal class ProcessSourceConsumer : IMessageConsumer<ProcessSource>
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public ProcessSourceConsumer(
			ISynchronisationFactory synchronisationFactory,
			IPreProcessingCheckFactory preProcessingCheckFactory,
			IDateTimeProvider dateTimeProvider,
			IQueueConfiguration queueConfiguration,
			LockNameRegistry lockNameRegistry,
			IDelayedMessageScheduler messageScheduler,
			ISyncEntities syncEntities,
			ICommandHandler<ProcessSourceCommand> processSourceCommandHandler,
			IDatabaseBuildingForEntityDetector<Entities.EFSource> databaseIsBuildingForSyncSourceDetector,
			IProcessingTaskHeartbeatFactory heartbeatFactory,
			IETLSyncProcessingStrategySetting etlSyncProcessingStrategySetting)
		{
			SynchronisationFactory = synchronisationFactory;
			PreProcessingCheckFactory = preProcessingCheckFactory;
			DateTimeProvider = dateTimeProvider;
			QueueConfiguration = queueConfiguration;
			LockNameRegistry = lockNameRegistry;
			MessageScheduler = messageScheduler;
			SyncEntities = syncEntities;
			ProcessSourceCommandHandler = processSourceCommandHandler;
			DatabaseIsBuildingForSyncSourceDetector = databaseIsBuildingForSyncSourceDetector;
			HeartbeatFactory = heartbeatFactory;
			EtlSyncProcessingStrategySetting = etlSyncProcessingStrategySetting;
		}

		private ISynchronisationFactory SynchronisationFactory { get; }
		private IPreProcessingCheckFactory PreProcessingCheckFactory { get; }
		private IDateTimeProvider DateTimeProvider { get; }
		private IQueueConfiguration QueueConfiguration { get; }
		private LockNameRegistry LockNameRegistry { get; }
		private IDelayedMessageScheduler MessageScheduler { get; }
		private ISyncEntities SyncEntities { get; }
		private ICommandHandler<ProcessSourceCommand> ProcessSourceCommandHandler { get; }
		private IDatabaseBuildingForEntityDetector<Entities.EFSource> DatabaseIsBuildingForSyncSourceDetector { get; }
		private IProcessingTaskHeartbeatFactory HeartbeatFactory { get; }
		private IETLSyncProcessingStrategySetting EtlSyncProcessingStrategySetting { get; }

		public async Task Consume(ProcessSource message, ConsumeContext consumeContext)
		{
			EFSourceProcessingTask sourceProcessingTask;

			// The lock covers only the checks and status update. Every exit inside the using
			// disposes it, but only the cancel path and the processing path call Complete first.
			using (ISynchronisation synchronisation = TimingUtils.Time(Logger, () => SynchronisationFactory.Create(SyncEntities, LockNameRegistry.GetForSource(message.EntityID)), "Acquired synchronisation lock for source."))
			{
				// GetRetryAttempt is zero on first delivery, so adding one passes attempt 1 on the
				// first try and 2 on the first retry.
				PreProcessingCheckResult preProcessingCheckResult = PreProcessingCheckFactory.CreateForSource(SyncEntities.EFSources, SyncEntities.SourceProcessingTasks, DatabaseIsBuildingForSyncSourceDetector, DateTimeProvider).GetResult(message, consumeContext.GetRetryAttempt() + 1);

				// Loaded before branching because both the cancel path and the processing path
				// update it.
				sourceProcessingTask = TimingUtils.Time(Logger,
					() => SyncEntities.SourceProcessingTasks.Find(message.TaskID),
					"Fetched source processing task entity.");

				// Result codes lead to processing, abort, cancel, hand-off or requeue, and any
				// other code throws. Only the first group falls through to the status update
				// below.
				if (preProcessingCheckResult.ResultCode == PreProcessingCheckResultCode.AllChecksPassed_Process ||
					preProcessingCheckResult.ResultCode == PreProcessingCheckResultCode.TaskAlreadyProcessing_ProcessAnyway)
				{
					// 1. Proceed with local processing of item
				}
				else if (preProcessingCheckResult.ResultCode == PreProcessingCheckResultCode.TaskInNonProcessableStatus_Abort)
				{
					// Returns without saving or calling Complete, so the task is left unchanged.
					return;
				}
				else if (preProcessingCheckResult.ResultCode == PreProcessingCheckResultCode.UploadSessionProcessingTerminated_AbortWithCancel)
				{
					// End/expire processing task.
					sourceProcessingTask.SetToCancelled();
					// Saved while the lock is still held, before Complete is called.
					SyncEntities.SaveChanges();

					TimingUtils.Time(Logger, synchronisation.Complete, "Released synchronisation lock for source.");

					// Stop processing message.
					return;
				}
				else if (preProcessingCheckResult.ResultCode == PreProcessingCheckResultCode.RelatedDatabaseBuildInProgress_CannotProcessYet ||
						 preProcessingCheckResult.ResultCode == PreProcessingCheckResultCode.UploadSessionNotReadyForProcessing_CannotProcessYet)
				{
					// 2. Reschedule processing until item is available
					UnableToProcessReason reason = preProcessingCheckResult.ResultCode == PreProcessingCheckResultCode.RelatedDatabaseBuildInProgress_CannotProcessYet
						? UnableToProcessReason.RelatedDatabaseBuildInProgress
						: UnableToProcessReason.UploadSessionNotReadyForProcessing;

					// The reason mirrors the result code, and the check's message travels with it.
					SourceUnableToProcess unableToProcessMessage = new SourceUnableToProcess(message.EntityID, message.TaskID, message.Subdomain, message.CorrelationId, reason, preProcessingCheckResult.Message);

					// Sent with no delay to the coordination queue instead of processing here. The
					// task is not modified on this path.
					await MessageScheduler.ScheduleSend(
						consumeContext, QueueConfiguration.ProcessingCoordinationQueueUri,
						DelayedMessageScheduler.NO_DELAY,
						unableToProcessMessage, consumeContext.CancellationToken);

					return;
				}
				else if (preProcessingCheckResult.ResultCode == PreProcessingCheckResultCode.TaskAlreadyProcessing_LikelyDuplicate)
				{
					// 3. Reschedule processing
					await MessageScheduler.ScheduleSend(
						consumeContext, QueueConfiguration.SourceProcessingQueueUri,
						ProcessingTaskHeartbeatFactory.DEFAULT_UPDATE_INTERVAL, // Small additional delay to preserve consumer workloads.
						message, consumeContext.CancellationToken);

					// The same message was requeued to the source processing queue, delayed by the
					// heartbeat update interval, without touching the task.
					return;
				}
				else
				{
					// Any code not handled above fails the message rather than being ignored.
					throw new NotImplementedException($"Unexpected result code encountered: {preProcessingCheckResult.ResultCode}");
				}

				// Set and saved while the lock is still held, so the change is stored before
				// another consumer can take the lock for the same source.
				sourceProcessingTask.Status = "Processing";
				sourceProcessingTask.LastHeartbeat = DateTimeProvider.GetDateTimeUtcNow();
				// The start time copies the heartbeat value, so both share one timestamp.
				sourceProcessingTask.ProcessingStartTime = sourceProcessingTask.LastHeartbeat;

				// Only under the deferred no-blocking strategy is the source entity itself also
				// marked Processing, in the same save.
				if (EtlSyncProcessingStrategySetting.TypedValue == SyncProcessingStrategy.Deferred_NoBlocking)
				{
					var updatedStatus = SyncEntities.EFSources.Find(sourceProcessingTask.SourceID);
					updatedStatus.Status = "Processing";
				}
				
				SyncEntities.SaveChanges();

				TimingUtils.Time(Logger, synchronisation.Complete, "Released synchronisation lock for source.");
			}

			// The heartbeat is built from the task and disposed once the command finishes or
			// throws.
			using (SourceProcessingTaskHeartbeat heartbeat = HeartbeatFactory.CreateSourceProcessingTaskHeartbeat(sourceProcessingTask))
			{
				// Task.Run moves the handler call onto a thread-pool thread, and the result is
				// awaited.
				await Task.Run(() => ProcessSourceCommandHandler.Handle(new ProcessSourceCommand(sourceProcessingTask.SourceID, CSharpFunctionalExtensions.Maybe.None)));
			}

			// Reloads the tracked task so that the status check below sees what processing left in
			// the store rather than the values set earlier.
			SyncEntities.WrappedEntry(sourceProcessingTask).Reload();

			// Processing must leave the status unchanged. Any other value, such as a cancelled
			// status, throws instead of reporting completion.
			if (sourceProcessingTask.Status != "Processing")
			{
				throw new InvalidOperationException($"After processing completed expected entity to still be in state Processing, but was {sourceProcessingTask.Status}.");
			}

			// Completion is reported with the current UTC time and sent to the coordination queue
			// with no delay.
			SourceProcessingCompleted processingCompletedMessage = new SourceProcessingCompleted(message.EntityID, message.TaskID, message.Subdomain, message.CorrelationId, DateTimeProvider.GetDateTimeUtcNow());

			await MessageScheduler.ScheduleSend(
				consumeContext, QueueConfiguration.ProcessingCoordinationQueueUri,
				DelayedMessageScheduler.NO_DELAY,
				processingCompletedMessage, consumeContext.CancellationToken);
		}
	}
}
