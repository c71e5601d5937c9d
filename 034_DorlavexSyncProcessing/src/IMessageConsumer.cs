/*
 * Handles one message type along with its ConsumeContext. The interface is contravariant, so a
 * consumer of IMessage also serves any derived message.
 */
using System.Threading.Tasks;
using MassTransit;
using Dorlavex.Sync.Processing.Contracts;

namespace Dorlavex.Sync.Processing
{
    public interface IMessageConsumer<in TMessage> where TMessage : class, IMessage
    {
        Task Consume(TMessage message, ConsumeContext consumeContext);
    }
}
