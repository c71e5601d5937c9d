using Shared.Transactions;
using System;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using Dorlavex.Constants;
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Coordination;
using Dorlavex.Sync.Processing.Settings;
using Dorlavex.Sync.Processing.Util;
using Dorlavex.Sync.Server;
using Dorlavex.Sync.Server.Item.SyncEnd;
using Dorlavex.Sync.Server.Item.SyncFail;
using Dorlavex.Sync.Server.Source;
using Dorlavex.Sync.Server.Source.SyncCancel;
using Dorlavex.Sync.Server.Source.SyncFail;
using Dorlavex.Sync.Server.Source.SyncStart;
using Shared.CQS;
using Shared.DateTimeProvider;
using Shared.EF.Context;
using Shared.EF.Transactions;
using UploadSessionStatus = Dorlavex.Constants.Sync.UploadSessionStatus;

namespace Dorlavex.Sync.Processing.Endpoints
{
    /// <summary>
    /// Provides methods for updating state and managing deferred data processing
    /// </summary>
	public class DeferredProcessingService : IDeferredProcessingService
	{
		/// <summary>
		/// Logs session completion decisions so that a skipped or enqueued source processing task
		/// can be traced afterwards.
		/// </summary>
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private IDateTimeProvider DateTimeProvider { get; }
		private ISyncEntities SyncEntities { get; }
		private ISynchronisationFactory SynchronisationFactory { get; }
		private IQueueFacade QueueFacade { get; }
		private LockNameRegistry LockNameRegistry { get; }
		private SyncProcessingStrategy SyncProcessingStrategy { get; }
		private ICommandHandler<SourceSyncStartCommand> SourceSyncStartHandler { get; }
		private ICommandHandler<ItemSyncFailCommand> ItemSyncFailCommandHandler { get; }
		private ICommandHandler<SyncFailCommand> SyncFailCommandHandler { get; }
		private ICommandHandler<ItemSyncEndCommand> ItemSyncEndCommandHandler { get; }
		private ISessionLogCache<EFSourceLog> SourceLogCache { get; }
		private ISessionLogCache<EFItemLog> ItemLogCache { get; }
		private IOrderedProcessingPointer OrderedProcessingPointer { get; }
		private IDeferredProcessingCancellationHelper DeferredProcessingCancellationHelper { get; }
		private ISyncLogKeyGenerator SyncLogKeyGenerator { get; }
		private IColumnMappingEvaluator ColumnMappingEvaluator { get; }

		public DeferredProcessingService(
			ISyncEntities syncEntities,
			ISynchronisationFactory synchronisationFactory,
			IQueueFacade queueFacade,
			LockNameRegistry lockNameRegistry,
			SyncProcessingStrategy syncProcessingStrategy,
			ICommandHandler<SourceSyncStartCommand> sourceSyncStartHandler,
			ICommandHandler<ItemSyncFailCommand> itemSyncFailCommandHandler,
			ICommandHandler<SyncFailCommand> syncFailCommandHandler,
			ICommandHandler<ItemSyncEndCommand> itemSyncEndCommandHandler,
			ISessionLogCache<EFSourceLog> sourceLogCache,
			ISessionLogCache<EFItemLog> itemLogCache,
			IOrderedProcessingPointer orderedProcessingPointer,
			IDeferredProcessingCancellationHelper deferredProcessingCancellationHelper,
			ISyncLogKeyGenerator syncLogKeyGenerator,
			IDateTimeProvider dateTimeProvider,
			IColumnMappingEvaluator columnMappingEvaluator)
		{
			SyncEntities = syncEntities;
			SynchronisationFactory = synchronisationFactory;
			QueueFacade = queueFacade;
			LockNameRegistry = lockNameRegistry;
			SyncProcessingStrategy = syncProcessingStrategy;
			SourceSyncStartHandler = sourceSyncStartHandler;
			ItemSyncFailCommandHandler = itemSyncFailCommandHandler;
			SyncFailCommandHandler = syncFailCommandHandler;
			ItemSyncEndCommandHandler = itemSyncEndCommandHandler;
			SourceLogCache = sourceLogCache;
			ItemLogCache = itemLogCache;
			OrderedProcessingPointer = orderedProcessingPointer;
			DeferredProcessingCancellationHelper = deferredProcessingCancellationHelper;
			SyncLogKeyGenerator = syncLogKeyGenerator;
			DateTimeProvider = dateTimeProvider;
			ColumnMappingEvaluator = columnMappingEvaluator;
		}

		/// <summary>
		/// Validates that the specified item has an open item upload session otherwise throws an exception.
		/// </summary>
		/// <param name="itemID">The item ID</param>
		/// <exception cref="InvalidOperationException">
		/// No open item upload session found for item ...
		/// or
		/// No item upload session found for item ...
		/// or
		/// No item log found for item ...
		/// </exception>
		public void ValidateItemUploadSessionExistsAndIsOpen(int itemID)
		{
			GetOpenItemUploadSessionOrThrow(itemID);
		}

	    /// <summary>
	    /// Starts the source update process.
	    /// </summary>
	    /// <param name="sourceID">The source ID.</param>
	    /// <param name="userID">The user ID.</param>
	    /// <param name="request">The <see cref="SourceStartRequest"/> sent from the client.</param>
		public void StartSource(int sourceID, int userID, SourceStartRequest request)
		{
			// The source lock is held while the start command runs, so concurrent starts for the
			// same source are serialised. Complete is reached only if the handler does not throw.
			using (var synchronisation = SynchronisationFactory.Create(SyncEntities, LockNameRegistry.GetForSource(sourceID)))
			{
                SourceSyncStartHandler.Handle(new SourceSyncStartCommand(sourceID, userID, request, SourceSessionStartMode.AutoProcess, "WebAPI"));
				synchronisation.Complete();
			}
		    // Runs after the lock is released. The ordered processing pointer advances even when
		    // the start command created no new work.
		    OrderedProcessingPointer.TryMoveNext(sourceID);
        }

		/// <summary>
		/// Completes an item upload session and adds an <see cref="EFItemProcessingTask" /> to the queue for the relevant <see cref="EFItemUploadSession" />.
		/// </summary>
		/// <param name="itemID">The item identifier.</param>
		/// <exception cref="InvalidOperationException">
		/// No open item upload session found for item ...
		/// or
		/// No item upload session found for item ...
		/// or
		/// No item log found for item ...
		/// </exception>
		public async Task CompleteItemUploadSession(int itemID)
		{
			// Runs before the transaction opens, so a missing or closed session throws without
			// starting a transaction.
			var itemUploadSession = GetOpenItemUploadSessionOrThrow(itemID);
			using (var transaction = SyncEntities.BeginTransaction())
			{
				CloseItemUploadSession(itemUploadSession);

				// Strategies whose integer value is above 1 mark the item as pending processing.
				// Values 0 and 1 leave the item status untouched.
				if ((int)SyncProcessingStrategy > 1)
				{
					SyncEntities.EFItems.Find(itemID).Status = Dorlavex.Constants.Sync.Constants.ItemStatuses.PROCESSING_PENDING;
				}

				// The transaction is handed to the queue facade, which commits it after scheduling
				// the send. Nothing in this method commits, so if the enqueue throws, the disposal
				// of the transaction discards the closed session and status change.
				await QueueFacade.EnqueueItemProcessing(itemUploadSession, transaction);
			}
		}

		/// <summary>
		/// Ends the upload of an <see cref="EFItem"/>
		/// </summary>
		/// <param name="itemID">The ID of the item.</param>
		/// <param name="warningCount">The number of warnings to log.</param>
		public async Task EndItem(int itemID, int? warningCount)
		{
			// A session that is already complete, failed or cancelled is silently ignored. This
			// makes a repeated end call a no-op instead of an error.
			var itemUploadSession = GetItemUploadSession(itemID);
			if (itemUploadSession.Status == Dorlavex.Constants.Sync.UploadSessionStatus.OPEN)
			{
				// Items with unprocessed column mappings go through the queued processing path.
				// Otherwise the item is ended inline without enqueuing a task.
				if (ColumnMappingEvaluator.ItemHasUnprocessedColumnMappings(itemID))
				{
					await CompleteItemUploadSession(itemID);
				}
				else
				{
					CloseItemUploadSession(itemUploadSession);
					// The in-flight check runs before SaveChanges, so it sees only tasks already
					// stored, not this session's pending changes.
					ItemSyncEndCommandHandler.Handle(TerminationCommandFactory.CreateItemSyncEndCommandForDeferredProcessing(itemID, itemUploadSession.ItemLogID, warningCount, HasMoreProcessingInFlightForSameItem(itemID)));
					SyncEntities.SaveChanges();
				}
			}
		}

		/// <summary>
		/// Completes a source upload session and adds an <see cref="EFSourceProcessingTask" /> to the queue for the relevant <see cref="EFUploadSession" />.
		/// </summary>
		/// <param name="sourceID"></param>
		/// <exception cref="InvalidOperationException">No open upload session found for source {0}.</exception>
		/// <exception cref="InvalidOperationException">Source {0} Upload Session {1} contains non complete item upload sessions.</exception>
		public async Task CompleteSourceUploadSession(int sourceID)
		{
			// First check against the cached log, done before taking the session lock.
			var uploadSession = GetOpenUploadSessionOrThrow(sourceID);
			using (var synchronisation = SynchronisationFactory.Create(SyncEntities, LockNameRegistry.GetForUploadSession(uploadSession.ID)))
			{
				// Reloads from the database under the lock, because another caller may have ended
				// the session after the unlocked check above.
				SyncEntities.WrappedEntry(uploadSession).Reload();

				if (uploadSession.IsEndStated())
				{
					throw new InvalidOperationException($"No open upload session found for source {sourceID}.");
				}
				// Every item session must be Complete. A failed or cancelled item session blocks
				// completion here, unlike in FailSource.
				ValidateContainsOnlyCompletedItemUploadSessionsOrThrow(uploadSession);
				uploadSession.EndTime = DateTimeProvider.GetDateTimeUtcNow();
				uploadSession.Status = UploadSessionStatus.COMPLETE;
				if (SyncProcessingStrategy == SyncProcessingStrategy.Deferred_NoBlocking)
				{
					uploadSession.SourceLog.Source.Status = Dorlavex.Constants.Sync.Constants.SourceStatuses.PROCESSING_PENDING;
				}

				var sourceProcessingTaskExists = DoesSourceProcessingTaskExist(uploadSession);
				var allItemProcessingTasksCompleted = SyncEntities.ItemUploadSessions.HasAllItemProcessingTasksCompleted(uploadSession.ID);
				var uploadSessionIsMarkedForForcedTermination = uploadSession.ForceTermination;
				Logger.Info("Completing source upload session {uploadSessionID}, sourceProcessingTaskExists = {sourceProcessingTaskExists}, hasAllItemProcessingTasksCompleted = {allItemProcessingTasksCompleted}, isUploadSessionMarkedForForcedTermination = {isUploadSessionMarkedForForcedTermination}.",
					uploadSession.ID, sourceProcessingTaskExists, allItemProcessingTasksCompleted, uploadSessionIsMarkedForForcedTermination);

				// Source processing is enqueued only once per upload session, only after all item
				// tasks have finished, and never for a session forced to terminate. Otherwise the
				// completion is just saved. In the enqueue branch the queue facade commits the
				// synchronisation instead of this method.
				if (!sourceProcessingTaskExists && allItemProcessingTasksCompleted && !uploadSessionIsMarkedForForcedTermination)
				{
					await QueueFacade.EnqueueSourceProcessing(uploadSession, synchronisation);
				}
				else
				{
					SyncEntities.SaveChanges();
					synchronisation.Complete();
				}
			}
		}


		/// <summary>
		/// Records that the item upload has failed.
		/// </summary>
		/// <param name="itemID">The item ID.</param>
		/// <param name="message">The failure message.</param>
		public void FailItem(int itemID, string message)
		{
		    // The failure time and status stay unsaved until after the fail command handler runs.
		    // The single SaveChanges below persists both.
		    var itemUploadSession = GetOpenItemUploadSessionOrThrow(itemID);
			itemUploadSession.EndTime = DateTimeProvider.GetDateTimeUtcNow();
			itemUploadSession.Status = UploadSessionStatus.FAILED;
			var syncFailCommand = TerminationCommandFactory.CreateItemSyncFailCommandForDeferredProcessing(itemID, itemUploadSession.ItemLogID, message, HasMoreProcessingInFlightForSameItem(itemID));
			ItemSyncFailCommandHandler.Handle(syncFailCommand);
			SyncEntities.SaveChanges();
		}

		/// <summary>
		/// Records that the source upload has failed
		/// </summary>
		/// <param name="sourceID">The source ID</param>
		/// <param name="message">The failure message</param>
		/// <exception cref="InvalidOperationException">
		/// No source log found for source ...
		/// or
		/// No open upload session found for source ...
		/// or
		/// Source ... Upload Session ... contains open item upload sessions.
		/// </exception>
		public void FailSource(int sourceID, string message)
		{
			// Throws if the source has no log or its latest upload session is not open. The client
			// message is appended to the exception text.
			var sourceLog = GetLatestSourceLog(sourceID, message);
			var uploadSession = sourceLog.UploadSession;
            // Unlike completion, item sessions that are failed or cancelled are acceptable here.
            // Only still-open item sessions block the failure.
            ValidateContainsOnlyEndStatedItemUploadSessionsOrThrow(uploadSession, message);
			uploadSession.EndTime = DateTimeProvider.GetDateTimeUtcNow();
			uploadSession.Status = UploadSessionStatus.FAILED;
			SyncEntities.SaveChanges();
		    // The failed status is saved before the pointer moves, so the next ordered source does
		    // not see this session as open. The fail command is handled only afterwards, so if the
		    // handler throws, the session stays failed.
		    OrderedProcessingPointer.TryMoveNext(sourceID);

            var syncLogKey = SyncLogKeyGenerator.GenerateKey(sourceLog);
            var syncFailCommand = TerminationCommandFactory.CreateSourceSyncFailCommandForDeferredProcessing(sourceID, uploadSession.SourceLog.ID,  uploadSession.ID, message, HasMoreProcessingInFlightForSameSource(sourceID), syncLogKey);
			SyncFailCommandHandler.Handle(syncFailCommand);

        }

	    /// <summary>
	    /// Cancels a source upload session
	    /// </summary>
	    /// <param name="sourceID">The source identifier.</param>
	    /// <param name="message">A message giving information about the server source processing</param>
	    /// <exception cref="InvalidOperationException">
	    /// No source log found for source {0}.
	    /// or
	    /// No open upload session found for source {0}.
	    /// </exception>
	    public void CancelSource(int sourceID, string message)
	    {
	        // The session must be open. The helper receives the current UTC time as the
	        // cancellation timestamp.
	        var uploadSession = GetOpenUploadSessionOrThrow(sourceID);
	        DeferredProcessingCancellationHelper.MarkSessionAsCancelled(uploadSession, DateTimeProvider.GetDateTimeUtcNow());
	        SyncEntities.SaveChanges();
	        OrderedProcessingPointer.TryMoveNext(sourceID);
        }

        private EFItemUploadSession GetOpenItemUploadSessionOrThrow(int itemID)
		{
			var itemUploadSession = GetItemUploadSession(itemID);
			if (itemUploadSession.Status != UploadSessionStatus.OPEN)
			{
				throw new InvalidOperationException($"No open item upload session found for item {itemID}.");
			}
			return itemUploadSession;
		}

		private void ValidateContainsOnlyCompletedItemUploadSessionsOrThrow(EFUploadSession uploadSession)
		{
			if (SyncEntities.ItemUploadSessions.Any(itemSession => itemSession.UploadSessionID == uploadSession.ID
				&& itemSession.Status != UploadSessionStatus.COMPLETE))
			{
				throw new InvalidOperationException($"Source {uploadSession.SourceID} Upload Session {uploadSession.ID} contains non complete item upload sessions.");
			}
		}

		private void ValidateContainsOnlyEndStatedItemUploadSessionsOrThrow(EFUploadSession uploadSession, string clientMessage)
		{
			if (SyncEntities.ItemUploadSessions.Any(itemSession => itemSession.UploadSessionID == uploadSession.ID
				&& !UploadSessionStatus.EndStates.Contains(itemSession.Status)))
			{
				throw new InvalidOperationException(Combine($"Source {uploadSession.SourceID} Upload Session {uploadSession.ID} contains open item upload sessions.", clientMessage));
			}
		}

		private EFItemUploadSession GetItemUploadSession(int itemID)
		{
			var itemLog = ItemLogCache.GetLatestLogForEntity(itemID);
			if (itemLog == null)
			{
				throw new InvalidOperationException($"No item log found for item {itemID}.");
			}
			// SingleOrDefault throws if more than one session references the same item log, so the
			// relation is expected to be one to one.
			var itemUploadSession = SyncEntities.ItemUploadSessions.SingleOrDefault(session => session.ItemLogID == itemLog.ID);
			if (itemUploadSession == null)
			{
				throw new InvalidOperationException($"No item upload session found for item {itemID}.");
			}
			return itemUploadSession;
		}

		private EFUploadSession GetOpenUploadSessionOrThrow(int sourceID, string clientMessage = null)
		{
			var sourceLog = GetLatestSourceLog(sourceID, clientMessage);
			return sourceLog.UploadSession;
		}

		private EFSourceLog GetLatestSourceLog(int sourceID, string clientMessage = null)
		{
			var sourceLog = SourceLogCache.GetLatestLogForEntity(sourceID);
			if (sourceLog == null)
			{
				throw new InvalidOperationException($"No source log found for source {sourceID}.");
			}

			// A log without an upload session is reported the same way as a closed session.
			if (sourceLog.UploadSession == null || sourceLog.UploadSession.Status != UploadSessionStatus.OPEN)
			{
				throw new InvalidOperationException(Combine($"No open upload session found for source {sourceID}.", clientMessage));
			}
			return sourceLog;
		}

		private void CloseItemUploadSession(EFItemUploadSession itemUploadSession)
		{
			itemUploadSession.EndTime = DateTimeProvider.GetDateTimeUtcNow();
			itemUploadSession.Status = UploadSessionStatus.COMPLETE;
		}

		private bool HasMoreProcessingInFlightForSameItem( int itemID )
		{
			// A task counts as in flight while its status is outside the processing end states.
			// Any such task for the item makes this true.
			return SyncEntities.ItemProcessingTasks.Any( task =>
				task.ItemID == itemID && !Dorlavex.Constants.Sync.ProcessingStatus.EndStates.Contains( task.Status ) );
		}

		private bool HasMoreProcessingInFlightForSameSource( int sourceID )
		{
			return SyncEntities.SourceProcessingTasks.Any( task =>
				task.SourceID == sourceID && !Dorlavex.Constants.Sync.ProcessingStatus.EndStates.Contains( task.Status ) );
		}

		private bool DoesSourceProcessingTaskExist(EFUploadSession uploadSession)
		{
			// Tasks in any status count, including finished ones, so a session never gets a second
			// source processing task.
			return SyncEntities.SourceProcessingTasks.Any(task => task.UploadSession.ID == uploadSession.ID);
		}


		private string Combine(string exceptionMessage, string clientMessage)
		{
			// Whitespace-only or null client messages add nothing. Otherwise, for example, "No
			// open upload session found for source 5." becomes that text, then a newline, then
			// "Client Message Received:", then a newline and the message.
			return exceptionMessage + (String.IsNullOrWhiteSpace(clientMessage) ? String.Empty : "\nClient Message Received:\n" + clientMessage);
		}

	}
}
