/*
 * Creates or requeues database processing-task records for items and sources, and schedules the
 * matching ProcessItem or ProcessSource message onto the configured queue. A first enqueue adds
 * the task row, links it to its upload session and saves. It then builds the message from the task
 * ID, the server partition and the session GUID, schedules the send after a delay and commits the
 * caller's unit of work. A requeue reuses the existing task, updates its requeue fields, and takes
 * its delay from the requeue strategy instead of the default commit-wait delay. Every send goes
 * through Enqueue, which picks the scheduler overload by whether a consume context is present.
 */
using CSharpFunctionalExtensions;
using MassTransit;
using Dorlavex.Identity;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Configuration;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Processing.Coordination;
using Dorlavex.Sync.Processing.Partitioning;
using Dorlavex.Sync.Processing.Scheduling;
using Dorlavex.Sync.Server.UploadSession;
using Shared.Transactions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Processing.Endpoints
{
	internal class QueueFacade : IQueueFacade
	{
		private Maybe<Subdomain> Subdomain { get; }
		private ISyncDbContext SyncDbContext { get; }
		private IProcessingEndpointProvider ProcessingEndpointProvider { get; }
		private IConcurrentPartitionStrategy PartitionStrategy { get; }
		private IRequeueDelayStrategy RequeueDelayStrategy { get; }
		private IDelayedMessageScheduler MessageScheduler { get; }
		private IMessageSendDelaySettings MessageSendDelaySettings { get; }

		public QueueFacade(
			Maybe<Subdomain> subdomain,
			ISyncDbContext syncDbContext,
			IProcessingEndpointProvider processingEndpointProvider,
			IConcurrentPartitionStrategy partitionStrategy,
			IRequeueDelayStrategy requeueDelayStrategy,
			IDelayedMessageScheduler messageScheduler,
			IMessageSendDelaySettings messageSendDelaySettings
		)
		{
			Subdomain = subdomain;
			SyncDbContext = syncDbContext;
			ProcessingEndpointProvider = processingEndpointProvider;
			PartitionStrategy = partitionStrategy;
			RequeueDelayStrategy = requeueDelayStrategy;
			MessageScheduler = messageScheduler;
			MessageSendDelaySettings = messageSendDelaySettings;
		}

		/// <summary>
		/// Returns the new task's ID. The unit of work is committed only after the send has been
		/// scheduled, so if ScheduleSend throws, Commit is never reached.
		/// </summary>
		public async Task<long> EnqueueItemProcessing(EFItemUploadSession itemUploadSession, IUnitOfWork unitOfWork, CancellationToken cancellationToken = default)
		{
			var itemProcessingTask = new EFItemProcessingTask
			{
				JobID = NewId.NextGuid().ToString(),
				ItemID = itemUploadSession.ItemID,
				ItemUploadSession = itemUploadSession,
				Status = Constants.Sync.ProcessingStatus.QUEUED,
				CreateTime = DateTime.UtcNow
			};
			var serverPartition = PartitionStrategy.GetServerItemPartition(Subdomain);
			var inputQueueUri = ProcessingEndpointProvider.GetItemProcessingEndpointUri();
			SyncDbContext.Set<EFItemProcessingTask>().Add(itemProcessingTask);
			itemUploadSession.ItemProcessingTask = itemProcessingTask;
			// Saving here, before ProcessItem is built, means the ID placed in the message is the
			// one stored for the task.
			SyncDbContext.SaveChanges();

			// An absent Subdomain becomes its default value in the message. The session GUID is
			// read through ItemUploadSession.UploadSession, so that parent session must be
			// reachable from the item session.
			var processingTask = new ProcessItem(itemProcessingTask.ItemID, itemProcessingTask.ID, serverPartition.ToString(), Subdomain.GetValueOrDefault(), itemUploadSession.UploadSession.SessionGuid);
			await Enqueue(processingTask, null, unitOfWork, inputQueueUri, cancellationToken);
			return itemProcessingTask.ID;
		}

		public async Task<long> EnqueueSourceProcessing(EFUploadSession uploadSession, IUnitOfWork unitOfWork, CancellationToken cancellationToken = default)
		{
			// Passes no consume context, so Enqueue uses the endpoint-only scheduler overload.
			return await EnqueueSourceProcessing(uploadSession, unitOfWork, null, cancellationToken);
		}

		/// <summary>
		/// Mirrors EnqueueItemProcessing for a source. When a consume context is supplied, it is
		/// handed through to the scheduler overload that takes it.
		/// </summary>
		public async Task<long> EnqueueSourceProcessing(EFUploadSession uploadSession, IUnitOfWork unitOfWork, ConsumeContext consumeContext, CancellationToken cancellationToken)
		{
			
			var sourceProcessingTask = new EFSourceProcessingTask
			{
				JobID = NewId.NextGuid().ToString(),
				SourceID = uploadSession.SourceID,
				UploadSession = uploadSession,
				Status = Constants.Sync.ProcessingStatus.QUEUED,
				CreateTime = DateTime.UtcNow,
				
			};

			var serverPartition = PartitionStrategy.GetServerSourcePartition(Subdomain);
			var inputQueueUri = ProcessingEndpointProvider.GetSourceProcessingEndpointUri();
			SyncDbContext.Set<EFSourceProcessingTask>().Add(sourceProcessingTask);
			uploadSession.SourceProcessingTask = sourceProcessingTask;
			SyncDbContext.SaveChanges();

			var processingTask = new ProcessSource(sourceProcessingTask.SourceID, sourceProcessingTask.ID, serverPartition.ToString(), Subdomain.GetValueOrDefault(), sourceProcessingTask.UploadSession.SessionGuid);
			await Enqueue(processingTask, consumeContext, unitOfWork, inputQueueUri, cancellationToken);
			return sourceProcessingTask.ID;
		}

		/// <summary>
		/// Reuses the existing task row rather than adding one. The delay comes from
		/// RequeueDelayStrategy for the given reason and overrides the default commit-wait delay.
		/// consumeContext must be non-null, because its CancellationToken is read directly.
		/// </summary>
		public async Task RequeueItemProcessing(IUnitOfWork unitOfWork, EFItemProcessingTask itemProcessingTask, UnableToProcessReason unableToProcessReason, RequeueReason reasonMessage, ConsumeContext consumeContext)
		{
			var serverPartition = PartitionStrategy.GetServerItemPartition(Subdomain);
			var inputQueueUri = ProcessingEndpointProvider.GetItemProcessingEndpointUri();
			var inputQueueDelay = RequeueDelayStrategy.GetItemTaskDelay(unableToProcessReason);
			SetRequeued(itemProcessingTask, reasonMessage);
			var processingTask = new ProcessItem(itemProcessingTask.ItemID, itemProcessingTask.ID, serverPartition.ToString(), Subdomain.GetValueOrDefault(), itemProcessingTask.ItemUploadSession.UploadSession.SessionGuid);
			
			await Enqueue(processingTask, consumeContext, unitOfWork, inputQueueUri, consumeContext.CancellationToken, inputQueueDelay);
		}

		public async Task RequeueSourceProcessing(IUnitOfWork unitOfWork, EFSourceProcessingTask sourceProcessingTask, UnableToProcessReason unableToProcessReason, RequeueReason reasonMessage, ConsumeContext consumeContext)
		{
			var serverPartition = PartitionStrategy.GetServerSourcePartition(Subdomain);
			var inputQueueUri = ProcessingEndpointProvider.GetSourceProcessingEndpointUri();
			var inputQueueDelay = RequeueDelayStrategy.GetSourceTaskDelay(unableToProcessReason);
			SetRequeued(sourceProcessingTask, reasonMessage);
			var processingTask = new ProcessSource(sourceProcessingTask.SourceID, sourceProcessingTask.ID, serverPartition.ToString(), Subdomain.GetValueOrDefault(), sourceProcessingTask.UploadSession.SessionGuid);
			
			await Enqueue(processingTask, consumeContext, unitOfWork, inputQueueUri, consumeContext.CancellationToken, inputQueueDelay);
		}

		/// <summary>
		/// Increments RequeueCount, so a task at 2 reads 3 afterwards, resets Status to QUEUED and
		/// saves at once, before the message is scheduled.
		/// </summary>
		private void SetRequeued(ISyncProcessingTaskEntity processingTask, RequeueReason reasonMessage)
		{
			++processingTask.RequeueCount;
			processingTask.Status = Constants.Sync.ProcessingStatus.QUEUED;
			processingTask.LastRequeueTime = DateTime.UtcNow;
			processingTask.LastRequeueReason = (string)reasonMessage;
			SyncDbContext.SaveChanges();
		}

		private async Task Enqueue<T>(T processingTask, ConsumeContext consumeContext, IUnitOfWork unitOfWork, Uri endpoint, CancellationToken cancellationToken, TimeSpan? delay = null) where T : class, IProcessingTask
		{
			// An explicit delay, as passed by the requeue paths, takes precedence; otherwise
			// DelayToWaitForDbCommit applies. Because Commit runs after scheduling, this delay
			// gives the commit time to finish before the message arrives.
			var delayToWaitForDbCommit = delay ?? MessageSendDelaySettings.DelayToWaitForDbCommit;
			
			// Both branches commit after scheduling and differ only in whether the scheduler
			// receives the consume context.
			if (consumeContext == null)
			{
				await MessageScheduler.ScheduleSend(endpoint, delayToWaitForDbCommit, processingTask, cancellationToken);
				unitOfWork.Commit();
			}
			else
			{
				await MessageScheduler.ScheduleSend(consumeContext, endpoint, delayToWaitForDbCommit, processingTask, cancellationToken);
				unitOfWork.Commit();
			}
		}
	}
}
