using System.Threading.Tasks;
using MassTransit;

namespace Dorlavex.Sync.Processing.Consumers.Infrastructure
{
    /// <summary>
    /// A message filter for outbound messages
    /// </summary>
    /// <remarks>This class descends from <see cref="IFilter{TContext}"/> where TContext is set to <see cref="SendContext{T}"/></remarks>
    /// <typeparam name="T">The message type this filter filters for</typeparam>
    public abstract class SendMessageFilter<T> : IFilter<SendContext<T>>
        where T : class
    {
        public abstract Task Send(SendContext<T> context, IPipe<SendContext<T>> next);

        public void Probe(ProbeContext context)
        {
            // Every subclass reports the same scope name, so it does not identify which filter is
            // probed.
            context.CreateFilterScope("sendMessageFilter");
        }
    }
}
