/*
 * Supplies the source-level parts of FailureHandlingDecorator for ProcessSource messages. It
 * mirrors the item decorator, with its own retry count and a SourceProcessingFailed message. That
 * message goes to the same processing coordination queue after the same configured delay.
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
    internal class ProcessSourceFailureHandlingDecorator : FailureHandlingDecorator<EFSourceProcessingTask, ProcessSource>
    {
        public ProcessSourceFailureHandlingDecorator(
            IMessageConsumer<ProcessSource> decoratee,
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
            // The base class rethrows exceptions that are not handler exceptions until the retry
            // attempt plus one exceeds this value.
            return RetryConfiguration.ProcessSourceRetryCount;
        }

        protected override async Task SendFailureNotification(ConsumeContext consumeContext, ProcessSource message, string exceptionMessage)
        {
            // The failure time is taken when the notification is built, after the last attempt has
            // failed, not when processing began; exceptionMessage may be null.
            var sourceProcessingFailed = new SourceProcessingFailed(
                message.EntityID,
                message.TaskID,
                message.Subdomain,
                message.CorrelationId,
                DateTimeProvider.GetDateTimeUtcNow(),
                exceptionMessage);

            // As a scheduled send through the consume context with DelayToWaitForDbCommit, the
            // coordinator receives the failure only after that delay, and a failure to schedule
            // propagates out of the base Consume.
            await MessageScheduler.ScheduleSend(
                consumeContext,
                QueueConfiguration.ProcessingCoordinationQueueUri,
                MessageSendDelaySettings.DelayToWaitForDbCommit,
                sourceProcessingFailed,
                consumeContext.CancellationToken);
        }
    }
}
