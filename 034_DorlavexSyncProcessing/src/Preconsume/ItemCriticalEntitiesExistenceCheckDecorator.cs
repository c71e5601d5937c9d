/*
 * Item variant of the existence check: it labels reasons with "Item" and reports a missing item or
 * task by sending ItemOrItemTaskNoLongerExistsDetected to the processing coordination queue. The
 * event carries the message's entity ID, task ID, subdomain and correlation ID, together with the
 * reason text built by the base class, and is sent without delay through the delayed message
 * scheduler on the current consume context.
 */
using System.Data.Entity;
using System.Threading.Tasks;
using MassTransit;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Configuration;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Processing.Scheduling;

namespace Dorlavex.Sync.Processing.Preconsume
{
    class ItemCriticalEntitiesExistenceCheckDecorator<TMessage> : CriticalEntitiesExistenceCheckDecorator<EFItem, EFItemProcessingTask, TMessage>
        where TMessage : class, IMessage
    {
        /// <summary>
        /// The entity and task sets, the retry settings and the decoratee go to the base class; the
        /// queue configuration and scheduler are used only for the report.
        /// </summary>
        public ItemCriticalEntitiesExistenceCheckDecorator(
            IMessageConsumer<TMessage> decoratee,
            IDbSet<EFItem> processableEntities,
            IDbSet<EFItemProcessingTask> taskEntities,
            IQueueConfiguration queueConfiguration,
            IDelayedMessageScheduler messageScheduler,
            ITaskNotFoundRetrySettings taskNotFoundRetrySettings
        )
            : base(decoratee, processableEntities, taskEntities, taskNotFoundRetrySettings)
        {
            QueueConfiguration = queueConfiguration;
            MessageScheduler = messageScheduler;
        }

        private IQueueConfiguration QueueConfiguration { get; }
        private IDelayedMessageScheduler MessageScheduler { get; }

        protected override string GetFriendlyEntityType()
        {
            return "Item";
        }

        protected override async Task NotifyIssueForSession(TMessage messageBeingConsumed, ConsumeContext consumeContext, string issueDetail)
        {
            // Copies the identifiers from the incoming message so the coordinator can match the
            // report to its session.
            var itemOrTaskNoLogerExistsDetected = new ItemOrItemTaskNoLongerExistsDetected(
                messageBeingConsumed.EntityID,
                messageBeingConsumed.TaskID,
                messageBeingConsumed.Subdomain,
                messageBeingConsumed.CorrelationId,
                issueDetail
            );

            // NO_DELAY sends the report at once, and the consume context's cancellation token is
            // passed through.
            await MessageScheduler.ScheduleSend(
                consumeContext,
                QueueConfiguration.ProcessingCoordinationQueueUri,
                DelayedMessageScheduler.NO_DELAY,
                itemOrTaskNoLogerExistsDetected,
                consumeContext.CancellationToken
            );
        }
    }
}
