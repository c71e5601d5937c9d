/*
 * Schedules a message for delayed sending to an endpoint, logging the request and timing the
 * scheduling call through TimingUtils. One overload schedules through the consume context of a
 * running consumer. The other uses the bus-level IMessageScheduler for callers that have no
 * consume context. Apart from that, the two overloads are the same.
 */
using MassTransit;
using NLog;
using System;
using System.Threading;
using System.Threading.Tasks;
using Dorlavex.Sync.Processing.Util;

namespace Dorlavex.Sync.Processing.Scheduling
{
    /// <inheritdoc cref="IDelayedMessageScheduler"/>
    internal class DelayedMessageScheduler : IDelayedMessageScheduler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// A zero delay for callers that schedule a message to be sent without waiting.
        /// </summary>
        public static readonly TimeSpan NO_DELAY = TimeSpan.Zero;

        public DelayedMessageScheduler(IMessageScheduler busMessageScheduler)
        {
            BusMessageScheduler = busMessageScheduler;
        }

        private IMessageScheduler BusMessageScheduler { get; }

        public async Task<ScheduledMessage<T>> ScheduleSend<T>(ConsumeContext consumeContext, Uri endpoint, TimeSpan delay, T message, CancellationToken cancellationToken) where T : class
        {
            // Uses the runtime type of message, so a derived instance is logged under its own type
            // name rather than under T.
            var nextMessageType = message.GetType().Name;

            Logger.Info("Scheduling message of type {nextMessageType} from consumer for endpoint {endpoint} with a delay of {delay}.", nextMessageType, endpoint, delay);

            return await TimingUtils.TimeAsync(Logger,
                () => consumeContext.ScheduleSend(endpoint, delay, message, cancellationToken), "Scheduled message of type {nextMessageType} from consumer.", nextMessageType);
        }

        /// <summary>
        /// Overload for code outside a consumer; it uses the bus scheduler injected at
        /// construction.
        /// </summary>
        public async Task<ScheduledMessage<T>> ScheduleSend<T>(Uri endpoint, TimeSpan delay, T message, CancellationToken cancellationToken) where T : class
        {
            var nextMessageType = message.GetType().Name;

            Logger.Info("Scheduling message of type {nextMessageType} from bus scheduler for endpoint {endpoint} with a delay of {delay}.", nextMessageType, endpoint, delay);

            return await TimingUtils.TimeAsync(Logger,
                () => BusMessageScheduler.ScheduleSend(endpoint, delay, message, cancellationToken), "scheduled message of type {nextMessageType} from bus scheduler.", nextMessageType);
        }
    }
}
