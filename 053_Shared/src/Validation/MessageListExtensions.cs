using System.Collections.Generic;
using System.Linq;

namespace Shared.Validation
{
    public static class MessageListExtensions
    {
        /// <summary>
        /// The messages one a line, each after " - " but the first, which follows the caller's own
        /// " - ": e.g. "Name: is required\r\n - Code: is too long".
        /// </summary>
        public static string ToFormattedArrayString(this IEnumerable<Message> messages) =>
            string.Join("\r\n - ", messages.Select(message => message.ToString()));
    }
}
