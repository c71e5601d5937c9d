/*
 * Supplies the item-level parts of FailureHandlingDecorator for ProcessItem messages. The retry
 * limit is the item retry count from the retry configuration. The failure notification is an
 * ItemProcessingFailed message scheduled onto the processing coordination queue.
 */
using System.Threading.Tasks;
using MassTransit;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Configuration;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Processing.Scheduling;
using Shared.DateTimeProvider;
using Shared.Logging.Logger.ApplicationErrors;

namespace Dorlavex.Sync.Processing.Consumers.FailureHandling
{
    internal class ProcessItemFailureHandlingDecorator : FailureHandlingDecorator<EFItemProcessingTask, ProcessItem>
    {
        public ProcessItemFailureHandlingDecorator(
            IMessageConsumer<ProcessItem> decoratee,
            IQueueConfiguration queueConfiguration,
            IRetryConfiguration retryConfiguration,
            IApplicationErrorLogger applicationErrorLogger,
            IDelayedMessageScheduler messageScheduler,
            IDateTimeProvider dateTimeProvider,
            ISyncEntities syncEntities,
            IMessageSendDelaySettings messageSendDelaySettings)
            : base(
                decoratee,
                applicationErrorLogger,
                dateTimeProvider,
                syncEntities)
        {
            QueueConfiguration = queueConfiguration;
            RetryConfiguration = retryConfiguration;
            MessageScheduler = messageScheduler;
            MessageSendDelaySettings = messageSendDelaySettings;
        }

        private IQueueConfiguration QueueConfiguration { get; }

        private IRetryConfiguration RetryConfiguration { get; }

        private IDelayedMessageScheduler MessageScheduler { get; }

        private IMessageSendDelaySettings MessageSendDelaySettings { get; }

        protected override int GetRetryCount()
        {
            // The base Consume uses this to decide when an exception that is not a handler
            // exception stops being rethrown and becomes a failure notification.
            return RetryConfiguration.ProcessItemRetryCount;
        }

        protected override async Task SendFailureNotification(
            ConsumeContext consumeContext,
            ProcessItem message,
            string exceptionMessage)
        {
            // Carries the ids, subdomain and correlation id of the failed message, the failure
            // time from the date-time provider, and the exception text, which is null when the
            // exception had no message.
            var itemProcessingFailed = new ItemProcessingFailed(
                message.EntityID,
                message.TaskID,
                message.Subdomain,
                message.CorrelationId,
                DateTimeProvider.GetDateTimeUtcNow(),
                exceptionMessage);

            // The send goes through the consume context and is delayed by DelayToWaitForDbCommit
            // rather than sent at once; the consume context's token cancels it. An exception here
            // propagates out of the base Consume.
            await MessageScheduler.ScheduleSend(
                consumeContext,
                QueueConfiguration.ProcessingCoordinationQueueUri,
                MessageSendDelaySettings.DelayToWaitForDbCommit,
                itemProcessingFailed,
                consumeContext.CancellationToken);
        }
    }
}
