using System;
using System.Net;

namespace Shared.Exceptions
{
    /// <summary>
    /// The user is not authorised for this action. Answered with Forbidden.
    /// </summary>
    public class NotAuthorisedException : SharedException
    {
        public NotAuthorisedException()
            : base(HttpStatusCode.Forbidden)
        {
        }

        public NotAuthorisedException(string message, Exception innerException = null)
            : base(HttpStatusCode.Forbidden, message, innerException)
        {
        }
    }
}
