using System.Collections.Generic;
using System.Linq;

namespace Shared.Validation
{
    /// <summary>
    /// Validation messages handed around as one value, e.g. as the error of a Result.
    /// </summary>
    public class MessageCollection
    {
        public MessageCollection()
            : this(Enumerable.Empty<Message>())
        {
        }

        public MessageCollection(params Message[] messages)
            : this((IEnumerable<Message>)messages)
        {
        }

        public MessageCollection(IEnumerable<Message> messages)
        {
            Messages = messages?.ToList() ?? new List<Message>();
        }

        public List<Message> Messages { get; }

        public override string ToString()
        {
            return string.Join("; ", Messages);
        }
    }
}
