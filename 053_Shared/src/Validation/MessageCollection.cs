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

        public override string ToString()
        {
            return string.Join("; ", Warnings.Concat(Messages));
        }
    }
}
