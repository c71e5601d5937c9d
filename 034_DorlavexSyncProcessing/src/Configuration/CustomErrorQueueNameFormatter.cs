/*
 * Maps every endpoint's error queue to the single errorQueueName read from config at construction.
 * The queue name passed in is ignored.
 */
using MassTransit;

namespace Dorlavex.Sync.Processing.Configuration
{
    public class CustomErrorQueueNameFormatter : IErrorQueueNameFormatter
    {
        public CustomErrorQueueNameFormatter(IMassTransitSection massTransitSection)
        {
            ErrorQueueName = massTransitSection.ErrorQueueName;
        }

        private string ErrorQueueName { get; }

        public string FormatErrorQueueName(string queueName)
        {
            return ErrorQueueName;
        }
    }
}
