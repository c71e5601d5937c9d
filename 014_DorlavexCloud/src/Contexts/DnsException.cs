using System;

using Dorlavex.Cloud.Infrastructure;
using Dorlavex.Identity;

namespace Dorlavex.Cloud.Contexts
{
    /// <summary>
    /// Exception thrown when a DNS record can't be created or destroyed.
    /// </summary>
    public class DnsException : Exception
    {
        /// <summary>
        /// Instantiates a DNS exception.
        /// </summary>
        /// <param name="subdomain">The relevant subdomain.</param>
        /// <param name="recordName">The name of the DNS record.</param>
        /// <param name="message">The exception message.</param>
        public DnsException(Subdomain subdomain, RecordName recordName, string message) : base(message)
        {
            // Both values are kept so callers can report which subdomain and record name failed
            // without parsing the message.
            Subdomain = subdomain;
            RecordName = recordName;
        }

        /// <summary>
        /// Gets the relevant subdomain.
        /// </summary>
        public Subdomain Subdomain { get; }

        /// <summary>
        /// Gets the name of the DNS record.
        /// </summary>
        public RecordName RecordName { get; }
    }
}
