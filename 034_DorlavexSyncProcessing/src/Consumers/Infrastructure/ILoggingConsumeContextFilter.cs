using MassTransit;

namespace Dorlavex.Sync.Processing.Consumers.Infrastructure
{
    /// <summary>
    /// Adds tracing properties to the logging done while a processing task is consumed.
    /// </summary>
    public interface ILoggingConsumeContextFilter<TMessage> : IFilter<ConsumeContext<TMessage>>
        where TMessage : class
    {
    }
}
