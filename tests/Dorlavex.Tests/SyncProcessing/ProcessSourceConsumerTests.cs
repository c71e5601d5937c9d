/*
 * Drives ProcessSourceConsumer once for each pre-processing check outcome. All its dependencies
 * are faked, and the task set always returns one task. The result is told apart from three things:
 * whether the command handler ran, the task's final status, and which queue URIs the delayed
 * scheduler was asked to send to. Each outcome code maps to one expected label.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Dorlavex.Identity;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing;
using Dorlavex.Sync.Processing.Configuration;
using Dorlavex.Sync.Processing.Consumers;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Processing.PreProcess;
using Dorlavex.Sync.Processing.Scheduling;
using Dorlavex.Sync.Processing.Settings;
using Dorlavex.Sync.Processing.Source;
using Dorlavex.Sync.Server;
using MassTransit;
using Shared.CQS;
using Shared.DateTimeProvider;
using Shared.EF.Transactions;
using Xunit;

namespace Dorlavex.Tests.SyncProcessing
{
    /// <summary>
    /// What the source processing consumer does with each outcome of the pre-processing check.
    /// </summary>
    public class ProcessSourceConsumerTests
    {
        /// <summary>
        /// Find returns the same task whatever keys are passed. It starts "Queued", so status
        /// changes made by the consumer are visible afterward.
        /// </summary>
        private class Tasks : DbSet<EFSourceProcessingTask>
        {
            public EFSourceProcessingTask Task { get; } = new EFSourceProcessingTask { ID = 42, SourceID = 5, Status = "Queued" };
            public override EFSourceProcessingTask Find(params object[] keyValues) => Task;
        }

        /// <summary>
        /// Two different URIs let the scheduled sends show whether a message went to coordination
        /// or back to the source queue.
        /// </summary>
        private static readonly Uri Coordination = new Uri("loopback://localhost/coordination");
        private static readonly Uri SourceQueue = new Uri("loopback://localhost/source-processing");

        [Theory]
        [InlineData(PreProcessingCheckResultCode.AllChecksPassed_Process, "processed")]
        [InlineData(PreProcessingCheckResultCode.TaskAlreadyProcessing_ProcessAnyway, "processed")]
        [InlineData(PreProcessingCheckResultCode.TaskInNonProcessableStatus_Abort, "left")]
        [InlineData(PreProcessingCheckResultCode.UploadSessionProcessingTerminated_AbortWithCancel, "cancelled")]
        [InlineData(PreProcessingCheckResultCode.RelatedDatabaseBuildInProgress_CannotProcessYet, "sent to coordination")]
        [InlineData(PreProcessingCheckResultCode.UploadSessionNotReadyForProcessing_CannotProcessYet, "sent to coordination")]
        [InlineData(PreProcessingCheckResultCode.TaskAlreadyProcessing_LikelyDuplicate, "requeued")]
        public async Task Each_check_outcome_is_handled(PreProcessingCheckResultCode code, string expected)
        {
            var tasks = new Tasks();
            // The check returns the code under test, so only the consumer's handling varies
            // between rows.
            var check = AutoFake.Of<IPreProcessingCheck>().On("GetResult", _ => new PreProcessingCheckResult(code));
            var scheduler = AutoFake.Of<IDelayedMessageScheduler>();
            var handler = AutoFake.Of<ICommandHandler<ProcessSourceCommand>>();
            var consumer = new ProcessSourceConsumer(
                AutoFake.Of<ISynchronisationFactory>().As<ISynchronisationFactory>(),
                AutoFake.Of<IPreProcessingCheckFactory>().On("CreateForSource", _ => check.Object).As<IPreProcessingCheckFactory>(),
                AutoFake.Of<IDateTimeProvider>().On("GetDateTimeUtcNow", _ => new DateTime(2024, 5, 1)).As<IDateTimeProvider>(),
                AutoFake.Of<IQueueConfiguration>().On("get_ProcessingCoordinationQueueUri", _ => Coordination).On("get_SourceProcessingQueueUri", _ => SourceQueue).As<IQueueConfiguration>(),
                new LockNameRegistry(Maybe<Subdomain>.None),
                scheduler.As<IDelayedMessageScheduler>(),
                AutoFake.Of<ISyncEntities>().On("get_SourceProcessingTasks", _ => tasks).As<ISyncEntities>(),
                handler.As<ICommandHandler<ProcessSourceCommand>>(),
                AutoFake.Of<IDatabaseBuildingForEntityDetector<EFSource>>().As<IDatabaseBuildingForEntityDetector<EFSource>>(),
                AutoFake.Of<IProcessingTaskHeartbeatFactory>().On("CreateSourceProcessingTaskHeartbeat", _ => null).As<IProcessingTaskHeartbeatFactory>(),
                AutoFake.Of<IETLSyncProcessingStrategySetting>().On("get_TypedValue", _ => SyncProcessingStrategy.Classic).As<IETLSyncProcessingStrategySetting>());

            // Source 5 and task 42 match the task held by Tasks.
            await consumer.Consume(new ProcessSource(5, 42, "p", "acme", Guid.NewGuid()), AutoFake.Of<ConsumeContext>().As<ConsumeContext>());

            // The second argument of ScheduleSend is taken as the destination URI.
            var sent = scheduler.Calls.Where(c => c.Member == "ScheduleSend").Select(c => (Uri)c.Args[1]).ToList();
            // The order of tests matters. "processed" needs the handler called, status
            // "Processing" and exactly one send to coordination. "cancelled" is checked before a
            // bare coordination send. "left" needs no sends, an unchanged "Queued" status and no
            // handler calls. For example, LikelyDuplicate produces one send to SourceQueue and
            // reads as "requeued"; any other combination gives "other" and fails.
            var outcome = handler.Calls.Any(c => c.Member == "Handle") && tasks.Task.Status == "Processing" && sent.SequenceEqual(new[] { Coordination }) ? "processed"
                : tasks.Task.Status == "Cancelled" ? "cancelled"
                : sent.SequenceEqual(new[] { Coordination }) ? "sent to coordination"
                : sent.SequenceEqual(new[] { SourceQueue }) ? "requeued"
                : sent.Count == 0 && tasks.Task.Status == "Queued" && !handler.Calls.Any() ? "left" : "other";
            Assert.Equal(expected, outcome);
        }
    }
}
