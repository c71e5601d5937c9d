/*
 * Attaches the identifiers of an incoming processing task to the NLog scope while the rest of the
 * consume pipe runs, so log events written during handling carry them. Compared with the
 * coordination filter, it also records the server partition and the delivery count. A null or
 * empty subdomain is logged as "-".
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MassTransit;
using NLog;
using Dorlavex.Sync.Processing.Contracts;

namespace Dorlavex.Sync.Processing.Consumers.Infrastructure
{
    public class LoggingConsumeContextFilter<TMessage>
        : ConsumeMessageFilter<TMessage>, ILoggingConsumeContextFilter<TMessage>
        where TMessage : class, IProcessingTask
    {
        public override async Task Send(ConsumeContext<TMessage> context, IPipe<ConsumeContext<TMessage>> next)
        {
            TMessage message = context.Message;
            string messageType = message.GetType().Name;

            // deliveryCount is one-based: a first delivery is logged as 1, and a message
            // redelivered twice is logged as 3.
            IReadOnlyCollection<KeyValuePair<string, object>> properties = new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("messageId", context.MessageId),
                new KeyValuePair<string, object>("correlationId", message.CorrelationId),
                new KeyValuePair<string, object>("entityId", message.EntityID),
                new KeyValuePair<string, object>("taskId", message.TaskID),
                new KeyValuePair<string, object>("messageType", messageType),
                new KeyValuePair<string, object>("subdomain", string.IsNullOrEmpty(message.Subdomain) ? "-" : message.Subdomain),
                new KeyValuePair<string, object>("serverPartition", message.ServerPartition),
                new KeyValuePair<string, object>("deliveryCount", context.GetRedeliveryCount() + 1) // redelivery count starts at 0
            }.AsReadOnly();
            // Disposing the scope after next.Send, even when it throws, keeps these properties out
            // of log events written after this message.
            using (ScopeContext.PushProperties(properties))
            {
                await next.Send(context);
            }
        }
    }
}
