/*
 * Observes MassTransit consumption. Only a fault does anything: it logs the exception, while the
 * pre-consume and post-consume hooks return completed tasks.
 */
using System.Threading.Tasks;
using MassTransit;
using NLog;

namespace Dorlavex.Sync.Processing.Consumers.Infrastructure
{
	public class ConsumeObserver : IConsumeObserver
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public Task ConsumeFault<T>(ConsumeContext<T> context, System.Exception exception) where T : class
		{
			// Logged at debug level, so it appears only when that level is enabled.
			Logger.Debug(exception, "ConsumeFault raised.");
			return Task.CompletedTask;
		}

		public Task PostConsume<T>(ConsumeContext<T> context) where T : class
		{
			return Task.CompletedTask;
		}

		public Task PreConsume<T>(ConsumeContext<T> context) where T : class
		{
			return Task.CompletedTask;
		}
	}
}
