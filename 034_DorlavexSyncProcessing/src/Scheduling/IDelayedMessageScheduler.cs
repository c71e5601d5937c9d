/*
 * Schedules a message to be sent to an endpoint after a delay and returns MassTransit's
 * ScheduledMessage handle. One overload takes the ConsumeContext of the message being handled; the
 * other doesn't.
 */
using MassTransit;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Processing.Scheduling
{
    public interface IDelayedMessageScheduler
    {
        Task<ScheduledMessage<T>> ScheduleSend<T>(
            ConsumeContext consumeContext,
            Uri endpoint,
            TimeSpan delay,
            T message,
            CancellationToken cancellationToken)
            where T : class;

        Task<ScheduledMessage<T>> ScheduleSend<T>(
            Uri endpoint,
            TimeSpan delay,
            T message,
            CancellationToken cancellationToken)
            where T : class;

    }
}
