using MassTransit;

namespace Dorlavex.Sync.Processing.Consumers.Infrastructure
{
    /// <summary>
    /// Holds consumption back while the worker is paused.
    /// </summary>
    public interface IConsumptionSwitchFilter<TMessage> : IFilter<ConsumeContext<TMessage>>
        where TMessage : class
    {
    }
}
