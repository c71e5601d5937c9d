/*
 * Wraps each MassTransit delivery so the real handler runs inside its own Autofac scope. That
 * scope is built from the message's Subdomain and a fixed name. The handler is an IMessageConsumer
 * resolved from that scope and awaited with the original consume context.
 */
using Autofac;
using MassTransit;
using Dorlavex.Sync.Processing.Contracts;
using Shared.App.Session;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Processing.Consumers
{
    /// <summary>
    /// Sets up subdomain session scope, invokes the real consumer using it, then disposes it.
    /// </summary>
    internal class MessageConsumerDelegator<TMessage> : IConsumer<TMessage>
        where TMessage : class, IMessage
    {
        public MessageConsumerDelegator(IExplicitSessionScopeFactory explicitSessionScopeFactory)
        {
            ExplicitSessionScopeFactory = explicitSessionScopeFactory;
        }

        private IExplicitSessionScopeFactory ExplicitSessionScopeFactory { get; }

        public async Task Consume(ConsumeContext<TMessage> context)
        {
            TMessage message = context.Message;
            ILifetimeScope scope = ExplicitSessionScopeFactory.CreateNewScope(message.Subdomain, "dorlavex");

            // The scope is disposed after the handler's await finishes, even if it throws, so
            // scoped services last exactly one message.
            using (scope)
            {
                IMessageConsumer<TMessage> messageConsumer = scope.Resolve<IMessageConsumer<TMessage>>();
                await messageConsumer.Consume(message, context);
            }
        }
    }
}
