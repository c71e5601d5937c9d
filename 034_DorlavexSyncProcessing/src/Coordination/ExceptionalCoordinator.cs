/*
 * Handles two kinds of "no longer exists" messages, each tied to an upload session by its
 * correlation ID. Every message is first written to the class logger and to the application error
 * logger. The matching session is then fetched, the issue is recorded on it and the session is
 * saved. After that, the ordered processing pointer for the session's source is asked to advance,
 * and the failure evaluator is asked whether the source session should now be failed. Both Consume
 * methods do their work synchronously and return an already completed task.
 */
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using MassTransit;
using NLog;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Server.UploadSession;
using Shared.Logging.Logger.ApplicationErrors;

namespace Dorlavex.Sync.Processing.Coordination
{
    /// <summary>
    /// Each message type gets its own Consume overload, and both overloads share the same log, save
    /// and wrap-up steps.
    /// </summary>
    internal class ExceptionalCoordinator
        : IMessageConsumer<ItemOrItemTaskNoLongerExistsDetected>,
            IMessageConsumer<SourceOrSourceTaskNoLongerExistsDetected>
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public ExceptionalCoordinator(IUploadSessionsRepository uploadSessionsRepository,
            IOrderedProcessingPointer orderedProcessingPointer,
            ISourceSessionFailureEvaluator sourceSessionFailureEvaluator,
            IApplicationErrorLogger applicationErrorLogger)
        {
            UploadSessionsRepository = uploadSessionsRepository;
            OrderedProcessingPointer = orderedProcessingPointer;
            SourceSessionFailureEvaluator = sourceSessionFailureEvaluator;
            ApplicationErrorLogger = applicationErrorLogger;
        }

        private IUploadSessionsRepository UploadSessionsRepository { get; }

        private IOrderedProcessingPointer OrderedProcessingPointer { get; }

        private ISourceSessionFailureEvaluator SourceSessionFailureEvaluator { get; }

        private IApplicationErrorLogger ApplicationErrorLogger { get; }

        public Task Consume(ItemOrItemTaskNoLongerExistsDetected message, ConsumeContext consumeContext)
        {
            // Logging comes before the lookup, so an issue is still logged when no session is
            // found for the correlation ID.
            Log(message);

            // Execute, from CSharpFunctionalExtensions, runs the lambda only when the lookup
            // yields a session. Otherwise the message is only logged.
            UploadSessionsRepository.GetUploadSessionForNewIssues(message.CorrelationId)
                .Execute(uploadSession =>
                {
                    // Item issues carry the message's TaskID, while the source overload below
                    // records an issue without a task.
                    uploadSession.ReportItemIssue(IssueDetail.From(message.IssueDetail), message.TaskID);
                    UploadSessionsRepository.Save(uploadSession);
                    AttemptWrapUpSession(uploadSession);
                });

            return Task.CompletedTask;
        }

        public Task Consume(SourceOrSourceTaskNoLongerExistsDetected message, ConsumeContext consumeContext)
        {
            Log(message);

            UploadSessionsRepository.GetUploadSessionForNewIssues(message.CorrelationId)
                .Execute(uploadSession =>
                {
                    uploadSession.ReportSourceIssue(IssueDetail.From(message.IssueDetail));
                    UploadSessionsRepository.Save(uploadSession);
                    AttemptWrapUpSession(uploadSession);
                });

            return Task.CompletedTask;
        }

        /// <summary>
        /// Both message types are passed in here, so each must convert to CorruptedSessionDetected.
        /// </summary>
        private void Log(CorruptedSessionDetected message)
        {
            var loggingMessage = $"Issue detected for session {message.CorrelationId}. {message.IssueDetail}";

            Logger.Error(loggingMessage);
            ApplicationErrorLogger.LogError(loggingMessage);
        }

        /// <summary>
        /// The pointer is keyed by source ID and the evaluator by upload session ID. The booleans
        /// they return are ignored, so a refusal from either one leaves the session as it is.
        /// </summary>
        private void AttemptWrapUpSession(UploadSessionForNewIssues uploadSession)
        {
            OrderedProcessingPointer.TryMoveNext(uploadSession.SourceID);

            SourceSessionFailureEvaluator.TryFailSourceSession(uploadSession.ID);
        }
    }
}
