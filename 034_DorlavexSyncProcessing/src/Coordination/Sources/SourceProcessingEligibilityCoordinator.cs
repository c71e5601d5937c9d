/*
 * Handles DetermineSourceProcessingEligibility by scheduling the same message back to the address
 * it arrived on, after the configured DelayForPausedConsumption. It reads no data, keeps no state
 * and makes no decision itself.
 */
namespace Dorlavex.Sync.Processing.Coordination.Sources
{
using Configuration;
using Processing.Contracts;
using Scheduling;
using System.Threading.Tasks;

internal class SourceProcessingEligibilityCoordinator : IMessageConsumer<DetermineSourceProcessingEligibility>
{
    private readonly IDelayedMessageScheduler _messageScheduler;
    private readonly IMessageSendDelaySettings _messageSendDelaySettings;

    public SourceProcessingEligibilityCoordinator(
        IDelayedMessageScheduler messageScheduler,
        IMessageSendDelaySettings messageSendDelaySettings)
    {
        _messageScheduler = messageScheduler;
        _messageSendDelaySettings = messageSendDelaySettings;
    }

    public async Task Consume(DetermineSourceProcessingEligibility message, MassTransit.ConsumeContext consumeContext)
    {
        await _messageScheduler.ScheduleSend(
            consumeContext,
            consumeContext.DestinationAddress,
            _messageSendDelaySettings.DelayForPausedConsumption,
            message,
            consumeContext.CancellationToken);
    }
}
}
