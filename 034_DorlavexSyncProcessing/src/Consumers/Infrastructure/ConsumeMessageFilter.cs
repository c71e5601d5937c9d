/*
 * Base class for MassTransit consume filters on one message type. Probe reports a fixed filter
 * scope, and each subclass supplies Send.
 */
using System.Threading.Tasks;
using MassTransit;

namespace Dorlavex.Sync.Processing.Consumers.Infrastructure
{
	public abstract class ConsumeMessageFilter<T> : IFilter<ConsumeContext<T>> where T : class
	{
		public void Probe(ProbeContext context)
		{
			context.CreateFilterScope("consumeMessageFilter");
		}

		public abstract Task Send(ConsumeContext<T> context, IPipe<ConsumeContext<T>> next);
	}
}
