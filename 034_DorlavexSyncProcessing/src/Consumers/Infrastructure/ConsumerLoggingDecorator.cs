/*
 * Wraps another message consumer so that any exception it throws is logged twice, first to NLog
 * with the time spent and then to the application error logger. The exception is then rethrown
 * unchanged, so the caller still sees the failure.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using MassTransit;
using NLog;
using Dorlavex.Sync.Processing.Contracts;
using Shared.Logging.Logger.ApplicationErrors;

namespace Dorlavex.Sync.Processing.Consumers.Infrastructure
{
	/// <summary>
	/// Decorates consumers with support for writing unhandled exceptions to the application error log.
	/// </summary>
	internal class ConsumerLoggingDecorator<TMessage> : IMessageConsumer<TMessage> where TMessage : class, IMessage
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public ConsumerLoggingDecorator(
			IMessageConsumer<TMessage> decoratee,
			IApplicationErrorLogger applicationErrorLogger)
		{
			Decoratee = decoratee;
			ApplicationErrorLogger = applicationErrorLogger;
		}

		private IMessageConsumer<TMessage> Decoratee { get; }
		private IApplicationErrorLogger ApplicationErrorLogger { get; }

		public async Task Consume(TMessage message, ConsumeContext consumeContext)
		{
			// Started before the call so that the logged elapsed time covers the whole failed
			// consume.
			Stopwatch stopwatch = Stopwatch.StartNew();
			try
			{
				await Decoratee.Consume(message, consumeContext);
			}
			catch (Exception exception)
			{
				LogConsumeFailure(exception, stopwatch.Elapsed);

				// A bare throw keeps the original stack trace and passes the same exception on to
				// the caller.
				throw;
			}
		}

		private void LogConsumeFailure(Exception exception, TimeSpan elapsedTime)
		{
			Logger.Error(exception, "Failed to consume message in {elapsedTime}.", elapsedTime);
			ApplicationErrorLogger.LogException(exception);
		}
	}
}
