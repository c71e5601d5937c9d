// Stand-in for Microsoft.Owin.Security.AuthenticationProperties: the state that goes with a sign-in or challenge.
using System;
using System.Collections.Generic;

namespace Microsoft.Owin.Security
{
    public class AuthenticationProperties
    {
        public AuthenticationProperties()
            : this(null)
        {
        }

        public AuthenticationProperties(IDictionary<string, string> dictionary)
        {
            Dictionary = dictionary ?? new Dictionary<string, string>(StringComparer.Ordinal);
        }

        public IDictionary<string, string> Dictionary { get; }

        /// <summary>
        /// Microsoft.Owin stores these in Dictionary; this stub keeps them apart from it.
        /// </summary>
        public string RedirectUri { get; set; }

        public bool IsPersistent { get; set; }

        public bool? AllowRefresh { get; set; }

        public DateTimeOffset? IssuedUtc { get; set; }

        public DateTimeOffset? ExpiresUtc { get; set; }
    }
}
