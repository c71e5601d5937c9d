using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Shared.Validation
{
    /// <summary>
    /// Validation messages handed around as one value, e.g. as the error of a Result. Combining
    /// failed Results joins their collections.
    /// </summary>
    public class MessageCollection : ICombine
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
            // Warnings are kept apart, so Messages holds only the errors.
            var all = messages?.Where(m => m != null).ToList() ?? new List<Message>();
            Messages = all.Where(m => !m.IsWarning).ToList();
            Warnings = all.Where(m => m.IsWarning).ToList();
        }

        /// <summary>
        /// The errors: messages that are not warnings.
        /// </summary>
        public List<Message> Messages { get; }

        public List<Message> Warnings { get; }

        /// <summary>
        /// Valid when there are no errors; warnings do not count.
        /// </summary>
        public bool IsValid => Messages.Count == 0;

        /// <summary>
        /// A new collection with this one's messages and warnings followed by the other's.
        /// </summary>
        public ICombine Combine(ICombine value)
        {
            var other = value as MessageCollection;
            return other == null
                ? new MessageCollection(Warnings.Concat(Messages))
                : new MessageCollection(Warnings.Concat(Messages).Concat(other.Warnings).Concat(other.Messages));
        }

        public override string ToString()
        {
            return string.Join("; ", Warnings.Concat(Messages));
        }
    }
}
