/*
 * Runs the enqueue-source-processing coordinator on an in-memory MassTransit bus. A published
 * message reaches a consumer resolved through an Autofac scope. The first delivery goes to the
 * coordinator, and the test waits for the coordinator to put the message back on its queue. The
 * test then checks that the returned message keeps its IDs and arrived no sooner than about the
 * configured paused-consumption delay.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Autofac;
using Dorlavex.Sync.Processing;
using Dorlavex.Sync.Processing.Configuration;
using Dorlavex.Sync.Processing.Consumers;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Processing.Coordination.Sources;
using Dorlavex.Sync.Processing.Scheduling;
using MassTransit;
using Shared.App.Session;
using Xunit;

namespace Dorlavex.Tests.SyncProcessing
{
    public class CoordinatorOnBusTests
    {
        /// <summary>
        /// A 300 ms pause makes the redelivery measurable. The assertion allows 250 ms for timer
        /// slack.
        /// </summary>
        private class Delays : IMessageSendDelaySettings
        {
            public TimeSpan DelayForPausedConsumption => TimeSpan.FromMilliseconds(300);
            public TimeSpan DelayToWaitForDbCommit => TimeSpan.Zero;
        }

        /// <summary>
        /// Subdomain and username are ignored; each scope comes from the one test container.
        /// </summary>
        private class ScopeFactory : IExplicitSessionScopeFactory
        {
            public ScopeFactory(IContainer container) { Container = container; }
            private IContainer Container { get; }
            public ILifetimeScope CreateNewScope(string subdomain, string username = null) => Container.BeginLifetimeScope();
        }

        /// <summary>
        /// Hands the first delivery to the coordinator and records the one that comes back.
        /// </summary>
        private class FirstDeliveryToCoordinator : IMessageConsumer<EnqueueSourceProcessing>
        {
            /// <summary>
            /// These are static because the default Autofac registration makes a new consumer per
            /// resolve, so the first and second deliveries can see different instances. The static
            /// state also lasts for the whole test run.
            /// </summary>
            public static readonly Stopwatch SinceFirst = new Stopwatch();
            public static readonly TaskCompletionSource<EnqueueSourceProcessing> Redelivered = new TaskCompletionSource<EnqueueSourceProcessing>();

            public FirstDeliveryToCoordinator(EnqueueSourceProcessingCoordinator coordinator) { Coordinator = coordinator; }
            private EnqueueSourceProcessingCoordinator Coordinator { get; }

            public Task Consume(EnqueueSourceProcessing message, ConsumeContext consumeContext)
            {
                // A stopped stopwatch marks the first delivery. It starts timing and goes to the
                // coordinator; any later delivery stops the clock and reports the message.
                if (!SinceFirst.IsRunning)
                {
                    SinceFirst.Start();
                    return Coordinator.Consume(message, consumeContext);
                }

                SinceFirst.Stop();
                // TrySetResult lets a third delivery pass without throwing on an already completed
                // source.
                Redelivered.TrySetResult(message);
                return Task.CompletedTask;
            }
        }

        [Fact]
        public async Task Enqueue_source_processing_is_put_back_on_its_queue_after_the_paused_consumption_delay()
        {
            var builder = new ContainerBuilder();
            builder.Register(_ => new EnqueueSourceProcessingCoordinator(new DelayedMessageScheduler(null), new Delays()));
            builder.RegisterType<FirstDeliveryToCoordinator>().As<IMessageConsumer<EnqueueSourceProcessing>>();
            var scopeFactory = new ScopeFactory(builder.Build());

            var bus = Bus.Factory.CreateUsingInMemory(cfg =>
            {
                // Delayed scheduling must be enabled on the in-memory bus for the coordinator's
                // delayed send to be delivered later.
                cfg.UseDelayedMessageScheduler();
                cfg.ReceiveEndpoint("enqueue-source-processing-test", e => e.Consumer(() => new MessageConsumerDelegator<EnqueueSourceProcessing>(scopeFactory)));
            });
            await bus.StartAsync();
            try
            {
                await bus.Publish(new EnqueueSourceProcessing(5, 42, "acme", Guid.NewGuid()));
                // A 20-second guard makes a lost redelivery fail the test instead of hanging it.
                var done = await Task.WhenAny(FirstDeliveryToCoordinator.Redelivered.Task, Task.Delay(TimeSpan.FromSeconds(20)));

                Assert.Same(FirstDeliveryToCoordinator.Redelivered.Task, done);
                var message = await FirstDeliveryToCoordinator.Redelivered.Task;
                // 42L matches the long TaskID, so the tuple types line up for equality.
                Assert.Equal((5, 42L, "acme"), (message.EntityID, message.TaskID, message.Subdomain));
                Assert.True(FirstDeliveryToCoordinator.SinceFirst.Elapsed >= TimeSpan.FromMilliseconds(250), FirstDeliveryToCoordinator.SinceFirst.Elapsed.ToString());
            }
            finally
            {
                await bus.StopAsync();
            }
        }
    }
}
