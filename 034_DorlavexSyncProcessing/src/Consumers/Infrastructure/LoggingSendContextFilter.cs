/*
 * Logs each outbound message that passes through it at Info level with its destination address,
 * and pushes the message's ids, type and subdomain into the NLog scope. The scope also wraps the
 * rest of the send pipe, so log events written further down the send carry the same properties.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MassTransit;
using NLog;
using Dorlavex.Sync.Processing.Contracts;

namespace Dorlavex.Sync.Processing.Consumers.Infrastructure
{
    public class LoggingSendContextFilter<TMessage> : SendMessageFilter<TMessage>
        where TMessage : class, IMessage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public override async Task Send(SendContext<TMessage> context, IPipe<SendContext<TMessage>> next)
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
                new KeyValuePair<string, object>("subdomain", string.IsNullOrEmpty(message.Subdomain) ? "-" : message.Subdomain),
            }.AsReadOnly();
            using (ScopeContext.PushProperties(properties))
            {
                // Written before the send happens, so this entry appears even if the send then
                // fails.
                Logger.Info("Sending message to endpoint {endpoint}.", context.DestinationAddress);
                await next.Send(context);
            }
        }
    }
}
