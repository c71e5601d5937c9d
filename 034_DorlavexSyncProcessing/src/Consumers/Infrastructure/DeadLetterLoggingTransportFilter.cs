using System.Collections.Generic;
using System.Threading.Tasks;
using MassTransit;
using Newtonsoft.Json;
using NLog;
using Dorlavex.Sync.Processing.Contracts;

namespace Dorlavex.Sync.Processing.Consumers.Infrastructure
{
    /// <summary>
    /// Filter that logs a message being sent to the dead letter queue.
    /// </summary>
    public class DeadLetterLoggingTransportFilter : IFilter<ReceiveContext>
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public void Probe(ProbeContext context)
        {
            context.CreateFilterScope("dead-letter-logger");
        }

        public async Task Send(ReceiveContext context, IPipe<ReceiveContext> next)
        {
            // Reads the raw body as a JSON envelope to get its ids; a body that is not such JSON
            // is logged without ids and still passed on.
            MessageEnvelope envelope = null;
            try
            {
                envelope = JsonConvert.DeserializeObject<MessageEnvelope>(context.Body.GetString());
            }
            catch (JsonException)
            {
            }
            var properties = new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("messageId", envelope?.MessageId),
                new KeyValuePair<string, object>("correlationId", envelope?.CorrelationId)
            };
            // The scope covers only the warning, so the ids are attached to this one log line.
            using (ScopeContext.PushProperties(properties.AsReadOnly()))
            {
                Logger.Warn("Sending message to dead letter queue.");
            }

            // Logging happens first, then the message continues down the pipe unchanged.
            await next.Send(context);
        }
    }
}
