/*
 * Points every dead-letter queue at one name, read from the massTransit config section at
 * construction. The queueName that MassTransit passes in is ignored.
 */
using MassTransit;

namespace Dorlavex.Sync.Processing.Configuration
{
    public class CustomDeadLetterQueueNameFormatter: IDeadLetterQueueNameFormatter
    {
        public CustomDeadLetterQueueNameFormatter(IMassTransitSection massTransitSection)
        {
            DeadLetterQueueName = massTransitSection.DeadLetterQueueName;
        }

        private string DeadLetterQueueName { get; }

        public string FormatDeadLetterQueueName(string queueName)
        {
            return DeadLetterQueueName;
        }
    }
}
