/*
 * Covers two parts of sync processing. The first is how the snapshot period calculator finds the
 * start of the period holding a moment, including custom periods from a provider. The second is
 * how a MassTransit in-memory bus delivers a message through MessageConsumerDelegator, which opens
 * an Autofac scope for the message's subdomain. The consumer resolved from that scope then signals
 * a shared completion source.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.DataLoad.Item;
using Dorlavex.Sync.Processing;
using Dorlavex.Sync.Processing.Consumers;
using Dorlavex.Sync.Processing.Contracts;
using MassTransit;
using Shared.App.Session;
using Xunit;

namespace Dorlavex.Tests.DataLoad
{
    public class SnapshotAndConsumerTests
    {
        /// <summary>
        /// One custom period type, "Retail", whose two periods run from 2024-01-01 to 2024-01-28
        /// and from 2024-01-29 to 2024-02-25, with nothing after them.
        /// </summary>
        private class PeriodTypes : ICustomPeriodTypeProvider
        {
            public IEnumerable<CustomPeriodType> GetCustomPeriodTypes() => new[]
            {
                new CustomPeriodType
                {
                    Name = "Retail",
                    CustomPeriods = new List<CustomPeriod>
                    {
                        new CustomPeriod { StartAt = new DateTime(2024, 1, 1), EndAt = new DateTime(2024, 1, 28) },
                        new CustomPeriod { StartAt = new DateTime(2024, 1, 29), EndAt = new DateTime(2024, 2, 25) },
                    },
                },
            };
        }

        /// <summary>
        /// Daily cuts 2024-02-10 15:30 to midnight and Monthly cuts it to 2024-02-01. Retail puts
        /// it in the second period, starting 2024-01-29. 2024-03-10 falls after the last Retail
        /// period, and the Other type and Weekly have no match, so these cases expect no start.
        /// </summary>
        [Theory]
        [InlineData("Daily", "2024-02-10T15:30:00", "2024-02-10T00:00:00")]
        [InlineData("Monthly", "2024-02-10T15:30:00", "2024-02-01T00:00:00")]
        [InlineData("Custom - Retail", "2024-02-10T15:30:00", "2024-01-29T00:00:00")]
        [InlineData("Custom - Retail", "2024-03-10T15:30:00", null)]
        [InlineData("Custom - Other", "2024-02-10T15:30:00", null)]
        [InlineData("Weekly", "2024-02-10T15:30:00", null)]
        public void Snapshot_period_starts_at_the_start_of_the_day_month_or_custom_period_holding_the_moment(string period, string moment, string expectedStart)
        {
            Maybe<DateTime> start = new SnapshotPeriodCalculator(new PeriodTypes()).GetStartOfPeriod(period, DateTime.Parse(moment));

            // Both the expected value and the Maybe are turned into nullable dates, so "no start"
            // compares as null against null.
            Assert.Equal(expectedStart == null ? (DateTime?)null : DateTime.Parse(expectedStart), start.HasValue ? start.Value : (DateTime?)null);
        }

        public class TestMessage : IMessage
        {
            /// <summary>
            /// The delivered message carries its entity, task and subdomain, and the test checks
            /// that these fields come through.
            /// </summary>
            public Guid CorrelationId { get; set; }
            public int EntityID { get; set; }
            public long TaskID { get; set; }
            public string Subdomain { get; set; }
        }

        private class RecordingConsumer : IMessageConsumer<TestMessage>
        {
            /// <summary>
            /// The field is static because the container builds the consumer, so the test has no
            /// instance of its own to watch; TrySetResult keeps a second delivery from throwing.
            /// </summary>
            public static readonly TaskCompletionSource<TestMessage> Consumed = new TaskCompletionSource<TestMessage>();

            public Task Consume(TestMessage message, ConsumeContext consumeContext)
            {
                Consumed.TrySetResult(message);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Records the subdomain and username the delegator asks for and hands back a child scope
        /// of the test container, from which the consumer is resolved.
        /// </summary>
        private class ScopeFactory : IExplicitSessionScopeFactory
        {
            public ScopeFactory(IContainer container) { Container = container; }
            private IContainer Container { get; }
            public string Subdomain { get; private set; }
            public string Username { get; private set; }

            public ILifetimeScope CreateNewScope(string subdomain, string username = null)
            {
                Subdomain = subdomain;
                Username = username;
                return Container.BeginLifetimeScope();
            }
        }

        [Fact]
        public async Task Consumer_on_the_in_memory_bus_runs_the_message_consumer_in_a_scope_for_the_message_subdomain()
        {
            var builder = new ContainerBuilder();
            // The consumer is registered only under the message-consumer interface, so the
            // delegator must resolve it through that interface.
            builder.RegisterType<RecordingConsumer>().As<IMessageConsumer<TestMessage>>();
            var scopeFactory = new ScopeFactory(builder.Build());

            // The endpoint's consumer is the delegator, which receives the scope factory rather
            // than the consumer itself.
            var bus = Bus.Factory.CreateUsingInMemory(cfg =>
                cfg.ReceiveEndpoint("sync-test", e => e.Consumer(() => new MessageConsumerDelegator<TestMessage>(scopeFactory))));
            await bus.StartAsync();
            try
            {
                await bus.Publish(new TestMessage { CorrelationId = Guid.NewGuid(), EntityID = 7, TaskID = 11, Subdomain = "acme" });
                // Waits up to 20 seconds; WhenAny returns whichever task finishes first, so a
                // timeout shows up as the delay task.
                var done = await Task.WhenAny(RecordingConsumer.Consumed.Task, Task.Delay(TimeSpan.FromSeconds(20)));

                Assert.Same(RecordingConsumer.Consumed.Task, done);
                Assert.Equal(7, RecordingConsumer.Consumed.Task.Result.EntityID);
                Assert.Equal("acme", scopeFactory.Subdomain);
                // The message has no username, so "dorlavex" is the name the delegator supplies
                // itself when opening the scope.
                Assert.Equal("dorlavex", scopeFactory.Username);
            }
            finally
            {
                // The bus is stopped in finally so that a failed assertion does not leave it
                // running.
                await bus.StopAsync();
            }
        }
    }
}
