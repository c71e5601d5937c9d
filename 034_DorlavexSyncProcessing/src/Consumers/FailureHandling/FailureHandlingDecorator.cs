/*
 * Wraps a message consumer so that a failing processing task ends in a failure notification
 * instead of endless retries. Consume runs the wrapped consumer. A ProcessingHandlerException is
 * handled at once. Any other exception is rethrown so the transport can retry it, until the retry
 * attempt passes the limit from GetRetryCount. A handled exception is logged twice, and the task
 * row is loaded to check it is not already in an end state. The subclass's SendFailureNotification
 * then sends its own message, and because the exception is swallowed the incoming message
 * completes as consumed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MassTransit;
using Dorlavex.Constants.Sync;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Processing.Exceptions;
using Shared.DateTimeProvider;
using Shared.Extensions;
using Shared.Logging.Logger.ApplicationErrors;
using NLog;

namespace Dorlavex.Sync.Processing.Consumers.FailureHandling
{
    internal abstract class FailureHandlingDecorator<TTaskEntity, TMessage>
        : IMessageConsumer<TMessage>
        where TTaskEntity : class, ISyncProcessingTaskEntity
        where TMessage : class, IProcessingTask
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public FailureHandlingDecorator(
            IMessageConsumer<TMessage> decoratee,
            IApplicationErrorLogger applicationErrorLogger,
            IDateTimeProvider dateTimeProvider,
            ISyncEntities syncEntities)
        {
            Decoratee = decoratee;
            ApplicationErrorLogger = applicationErrorLogger;
            DateTimeProvider = dateTimeProvider;
            SyncEntities = syncEntities;
        }

        /// <summary>
        /// Protected so subclasses can stamp their failure messages with the current UTC time.
        /// </summary>
        protected IDateTimeProvider DateTimeProvider { get; }

        private IMessageConsumer<TMessage> Decoratee { get; }

        private IApplicationErrorLogger ApplicationErrorLogger { get; }

        private ISyncEntities SyncEntities { get; }

        public async Task Consume(TMessage message, ConsumeContext consumeContext)
        {
            Exception exception = null;
            try
            {
                await Decoratee.Consume(message, consumeContext);
            }
            catch (ProcessingHandlerException e)
            {
                exception = e;
            }
            catch (Exception e)
            {
                // GetRetryAttempt is 0 on the first delivery. With a retry count of 3, attempts 0
                // to 2 rethrow (2 + 1 is not greater than 3) and attempt 3 is handled; with a
                // count of 0, the first failure is handled.
                if (consumeContext.GetRetryAttempt() + 1 > GetRetryCount())
                {
                    exception = e;
                }
                else
                {
                    // Rethrowing keeps the original stack trace and hands the message back to the
                    // retry policy.
                    throw;
                }
            }

            if (exception != null)
            {
                Logger.Error(exception);
                ApplicationErrorLogger.LogException(exception);
                await HandleException(exception, message, consumeContext);
            }
        }

        protected abstract int GetRetryCount();

        protected abstract Task SendFailureNotification(ConsumeContext consumeContext, TMessage message, string exceptionMessage);

        private async Task HandleException(Exception ex, TMessage message, ConsumeContext consumeContext)
        {
            //ensure that the sourceProcessingTask wasn't already finalized in case an unexpected exception happens after processing.
            var sourceProcessingTask = await SyncEntities.Set<TTaskEntity>().FindAsync(message.TaskID);
            // A task already in an end state makes this throw out of Consume, so no failure
            // notification is sent for it.
            if (ProcessingStatus.EndStates.Contains(sourceProcessingTask.Status))
            {
                throw new InvalidOperationException(
                    "Expected task to be in a non terminal state, but was " + sourceProcessingTask.Status + ".");
            }

            await SendFailureNotification(consumeContext, message, CreateExceptionInfoToAttachToNotification(ex));
        }

        private string CreateExceptionInfoToAttachToNotification(Exception exception)
        {
            if (exception.Message == null)
            {
                return null;
            }

            return exception.GetMessage(false, true);
        }
    }
}
