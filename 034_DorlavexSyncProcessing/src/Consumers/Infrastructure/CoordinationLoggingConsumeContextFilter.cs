/*
 * Attaches the identifiers of an incoming message to the NLog scope for as long as the rest of the
 * consume pipe runs, so each log event written while the message is handled carries them. It
 * accepts any IMessage, so unlike LoggingConsumeContextFilter it records no server partition or
 * delivery count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MassTransit;
using NLog;
using Dorlavex.Sync.Processing.Contracts;

namespace Dorlavex.Sync.Processing.Consumers.Infrastructure
{
    public class CoordinationLoggingConsumeContextFilter<TMessage>
        : ConsumeMessageFilter<TMessage>, ICoordinationLoggingConsumeContextFilter<TMessage>
        where TMessage : class, IMessage
    {
        public override async Task Send(ConsumeContext<TMessage> context, IPipe<ConsumeContext<TMessage>> next)
        {
            TMessage message = context.Message;
            string messageType = message.GetType().Name;

            IReadOnlyCollection<KeyValuePair<string, object>> properties = new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("messageId", context.MessageId),
                new KeyValuePair<string, object>("correlationId", message.CorrelationId),
                new KeyValuePair<string, object>("entityId", message.EntityID),
                new KeyValuePair<string, object>("taskId", message.TaskID),
                new KeyValuePair<string, object>("messageType", messageType),
                new KeyValuePair<string, object>("subdomain", string.IsNullOrEmpty(message.Subdomain) ? "-" : message.Subdomain)
            }.AsReadOnly();
            // The scope is disposed when next.Send completes or throws, so these properties do not
            // carry over to later log events.
            using (ScopeContext.PushProperties(properties))
            {
                await next.Send(context);
            }
        }
    }
}
