using System;
using System.Net;

namespace Shared.Exceptions
{
    /// <summary>
    /// The user is not signed in. Answered with Unauthorized.
    /// </summary>
    public class NotAuthenticatedException : SharedException
    {
        public NotAuthenticatedException()
            : base(HttpStatusCode.Unauthorized)
        {
        }

        public NotAuthenticatedException(string message, Exception innerException = null)
            : base(HttpStatusCode.Unauthorized, message, innerException)
        {
        }
    }
}
