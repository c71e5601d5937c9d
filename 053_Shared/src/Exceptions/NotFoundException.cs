/*
 * Signals a missing object with HTTP NotFound. Its message is built from a type's name and an
 * optional id, and the response body returns that name and id along with the message.
 */
using System;
using System.Net;

namespace Shared.Exceptions
{
    /// <summary>
    /// The requested object does not exist. Type and ID name what was looked for.
    /// </summary>
    public class NotFoundException : SharedException
    {
        public NotFoundException()
            : base(HttpStatusCode.NotFound)
        {
        }

        public NotFoundException(string message)
            : base(HttpStatusCode.NotFound, message)
        {
        }

        /// <summary>
        /// With type Order and id "7" the message reads "Order 7 not found."; with no id it reads
        /// "Order not found."
        /// </summary>
        public NotFoundException(Type type, string id = null)
            : base(HttpStatusCode.NotFound, id == null ? $"{type?.Name} not found." : $"{type?.Name} {id} not found.")
        {
            Type = type;
            ID = id;
        }

        public NotFoundException(Type type, Exception innerException)
            : base(HttpStatusCode.NotFound, $"{type?.Name} not found.", innerException)
        {
            Type = type;
        }

        public Type Type { get; }
        public string ID { get; }

        protected override object ResponseBody => new { Message, Type = Type?.Name, ID };
    }
}
