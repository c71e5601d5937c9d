/*
 * Wraps a message consumer with OpenTelemetry metrics and tracing. Each call adds started and
 * running counts to the job counter, then runs the wrapped consumer inside a trace activity named
 * after the consumer the message type maps to. On success it records a completed count and a
 * duration histogram entry in whole seconds; on an exception it records a failed count. The
 * running count is decremented in finally, so it balances whatever the outcome.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using MassTransit;
using Dorlavex.Sync.Processing.Contracts;
using Shared.Logging.Instrumentation;
using static Shared.Logging.Instrumentation.Metrics;

namespace Dorlavex.Sync.Processing.Consumers.Infrastructure
{
	/// <summary>
	/// Consumer decorator that provides logging of message processing timing
	/// information via OpenTelemetry. When invoked, the decorator:
	/// 
	/// - Records the start of a job in the job counter metric.
	/// - Records a trace activity for the consumer's processing time.
	/// - Measures the elapsed time of the consumer's message processing.
	/// - Ensures that after consumer processing, an end of job metric is recorded.
	/// </summary>
	internal class ConsumerStatisticsDecorator<TMessage> : IMessageConsumer<TMessage> where TMessage : class, IMessage
	{
		/// <summary>
		/// A job type tag attached to every counter and histogram measurement, built once from the
		/// imported metric constants.
		/// </summary>
		private static KeyValuePair<string, object?> __jobTypeTag = new KeyValuePair<string, object?>(JobTypeKey, JobTypeTpl);
			
		public ConsumerStatisticsDecorator(IMessageConsumer<TMessage> decoratee)
		{
			Decoratee = decoratee;
		}

		public IMessageConsumer<TMessage> Decoratee { get; }

		public async Task Consume(TMessage message, ConsumeContext consumeContext)
		{
			JobCounter.Add(1, __jobTypeTag, new KeyValuePair<string, object?>(JobStatusKey, JobStatusStarted));
			JobCounter.Add(1, __jobTypeTag, new KeyValuePair<string, object?>(JobStatusKey, JobStatusRunning));

			Stopwatch stopwatch = Stopwatch.StartNew();

			try
			{
				// Built inside the try block, so a failure while building the name or tags also
				// counts as failed.
				string consumeActivityName = $"{GetConsumerName(message)}.Consume";

				Dictionary<string, object?> activityTags = new Dictionary<string, object?> {
					{ "correlationId",  message.CorrelationId },
					{ "entityId",  message.EntityID },
					{ "subdomain",  message.Subdomain },
					{ "taskId", message.TaskID }};

				using (Tracing.ActivitySource.StartActivityWithName(consumeActivityName, activityTags))
				{
					await Decoratee.Consume(message, consumeContext);
				}

				JobCounter.Add(1, __jobTypeTag, new KeyValuePair<string, object?>(JobStatusKey, JobStatusCompleted));
				// The duration is rounded to whole seconds by Convert.ToInt32; for example, 2.6 s
				// records 3 and 0.4 s records 0. It is recorded only on success.
				JobHistogram.Record(System.Convert.ToInt32(stopwatch.Elapsed.TotalSeconds), __jobTypeTag);
			}
			catch
			{
				JobCounter.Add(1, __jobTypeTag, new KeyValuePair<string, object?>(JobStatusKey, JobStatusFailed));
				throw;
			}
			finally
			{
				// Pairs with the +1 running add at the start. Because it sits in finally, failed
				// consumes also decrement it.
				JobCounter.Add(-1, __jobTypeTag, new KeyValuePair<string, object?>(JobStatusKey, JobStatusRunning));
			}
		}

		/// <summary>
		/// Maps the message type to a consumer name, checked from top to bottom. Both
		/// no-longer-exists messages share ExceptionalCoordinator, and an unmapped type yields its
		/// type name plus _UnmappedConsumer, e.g. Foo_UnmappedConsumer.Consume.
		/// </summary>
		private string GetConsumerName(TMessage message)
		{
			return
				message is ProcessItem
					? "ProcessItemConsumer" :
				message is ProcessSource
					? "ProcessSourceConsumer" :
				message is ItemProcessingCompleted
					? "ItemProcessingCompletedCoordinator" :
				message is ItemProcessingFailed
					? "ItemProcessingFailedCoordinator" :
				message is ItemUnableToProcess
					? "ItemUnableToProcessCoordinator" :
				message is SourceProcessingCompleted
					? "SourceProcessingCompletedCoordinator" :
				message is SourceProcessingFailed
					? "SourceProcessingFailedCoordinator" :
				message is SourceUnableToProcess
					? "SourceUnableToProcessCoordinator" :
				message is ItemOrItemTaskNoLongerExistsDetected 
					or SourceOrSourceTaskNoLongerExistsDetected 
					? "ExceptionalCoordinator" :
				message is DetermineSourceProcessingEligibility
					? "SourceProcessingEligibilityCoordinator" :
				message is EnqueueSourceProcessing
					? "EnqueueSourceProcessingCoordinator" :
				$"{message.GetType().Name}_UnmappedConsumer";
		}
	}
}
