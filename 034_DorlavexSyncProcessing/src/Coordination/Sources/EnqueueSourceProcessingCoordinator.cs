/*
 * Consumes an EnqueueSourceProcessing message by scheduling the same message back to the address
 * it arrived on, after the configured paused-consumption delay. Each delivery therefore produces
 * another delayed delivery of the message.
 */
using System.Threading.Tasks;
using MassTransit;
using Dorlavex.Sync.Processing.Configuration;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Processing.Scheduling;

namespace Dorlavex.Sync.Processing.Coordination.Sources
{
    internal class EnqueueSourceProcessingCoordinator : IMessageConsumer<EnqueueSourceProcessing>
    {
        private readonly IDelayedMessageScheduler _messageScheduler;
        private readonly IMessageSendDelaySettings _messageSendDelaySettings;

        public EnqueueSourceProcessingCoordinator(IDelayedMessageScheduler messageScheduler, IMessageSendDelaySettings messageSendDelaySettings)
        {
            _messageScheduler = messageScheduler;
            _messageSendDelaySettings = messageSendDelaySettings;
        }

        public async Task Consume(EnqueueSourceProcessing message, ConsumeContext consumeContext)
        {
            // The consume context's cancellation token is passed on, so a cancelled consume also
            // abandons the scheduling.
            await _messageScheduler.ScheduleSend(consumeContext, consumeContext.DestinationAddress, _messageSendDelaySettings.DelayForPausedConsumption, message, consumeContext.CancellationToken);
        }
    }
}
