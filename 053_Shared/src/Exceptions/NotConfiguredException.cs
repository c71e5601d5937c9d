using System;
using System.Net;

namespace Shared.Exceptions
{
    /// <summary>
    /// A required setting is not configured. Answered with InternalServerError.
    /// </summary>
    public class NotConfiguredException : SharedException
    {
        public NotConfiguredException()
            : base(HttpStatusCode.InternalServerError)
        {
        }

        public NotConfiguredException(string message, Exception innerException = null)
            : base(HttpStatusCode.InternalServerError, message, innerException)
        {
        }
    }
}
