using System.Collections.Generic;
using System.Linq;

namespace Shared.Validation
{
    /// <summary>
    /// The validation messages for one object, named by its type and identifier.
    /// </summary>
    public class Report
    {
        public Report()
        {
            Messages = new List<Message>();
        }

        public Report(string type = null, string name = null, IEnumerable<Message> messages = null)
        {
            Type = type;
            Name = name;
            Messages = messages?.ToList() ?? new List<Message>();
        }

        public Report(string type, string name, Message message)
            : this(type, name, new[] { message })
        {
        }

        /// <summary>
        /// The kind of object validated, e.g. "Dashboard".
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Identifies the object within its type, usually its ID.
        /// </summary>
        public string Name { get; set; }

        public List<Message> Messages { get; set; }

        public void AddMessage(Message message)
        {
            Messages.Add(message);
        }

        public override string ToString()
        {
            return $"{Type} {Name}: {string.Join("; ", Messages)}";
        }
    }
}
