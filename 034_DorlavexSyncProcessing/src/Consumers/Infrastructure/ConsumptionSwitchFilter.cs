/*
 * Gates message consumption on the worker's paused state. While paused, the message is resent to
 * its own destination address with a delay, and the current delivery is marked as consumed, so the
 * consumer behind this filter does not run. When not paused, the message continues down the pipe
 * unchanged. A message arriving again while the pause lasts is deferred again by the same delay.
 */
using System;
using System.Threading.Tasks;
using MassTransit;
using Dorlavex.Master.Abstractions.Background;
using Dorlavex.Sync.Processing.Configuration;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Processing.Scheduling;

namespace Dorlavex.Sync.Processing.Consumers.Infrastructure
{
    /// <summary>
    /// A filter that postpones the message by scheduling a delayed resend if the current node is paused.
    /// </summary>
    internal class ConsumptionSwitchFilter<TMessage>
        : ConsumeMessageFilter<TMessage>, IConsumptionSwitchFilter<TMessage>
        where TMessage : class, IMessage
    {
        public ConsumptionSwitchFilter(
            IWorkerStateSource workerStateSource,
            IDelayedMessageScheduler messageScheduler,
            IMessageSendDelaySettings messageSendDelaySettings)
        {
            WorkerStateSource = workerStateSource;
            MessageScheduler = messageScheduler;
            MessageSendDelaySettings = messageSendDelaySettings;
        }

        private IWorkerStateSource WorkerStateSource { get; }

        private IDelayedMessageScheduler MessageScheduler { get; }

        private IMessageSendDelaySettings MessageSendDelaySettings { get; }

        public override async Task Send(ConsumeContext<TMessage> context, IPipe<ConsumeContext<TMessage>> next)
        {
            // When the node is paused, handle the message by scheduling a delayed resend to its destination address.
            if (WorkerStateSource.IsPaused())
            {
                TMessage message = context.Message;
                await MessageScheduler.ScheduleSend(
                    context,
                    context.DestinationAddress,
                    MessageSendDelaySettings.DelayForPausedConsumption,
                    message,
                    context.CancellationToken);
                // Marks this delivery as consumed by this filter, reporting its short type name
                // and the receive time elapsed so far, so only the rescheduled copy is handled
                // later.
                await context.NotifyConsumed(context.ReceiveContext.ElapsedTime, TypeCache<ConsumptionSwitchFilter<TMessage>>.ShortName);
            }
            else
            {
                await next.Send(context);
            }
        }
    }
}
