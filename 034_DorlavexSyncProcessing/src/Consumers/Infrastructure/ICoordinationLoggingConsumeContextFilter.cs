using MassTransit;

namespace Dorlavex.Sync.Processing.Consumers.Infrastructure
{
    /// <summary>
    /// Adds tracing properties to the logging done while a coordination message is consumed.
    /// </summary>
    public interface ICoordinationLoggingConsumeContextFilter<TMessage> : IFilter<ConsumeContext<TMessage>>
        where TMessage : class
    {
    }
}
