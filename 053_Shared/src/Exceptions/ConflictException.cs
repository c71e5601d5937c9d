using System;
using System.Net;

namespace Shared.Exceptions
{
    /// <summary>
    /// The request conflicts with the current state. Answered with Conflict.
    /// </summary>
    public class ConflictException : SharedException
    {
        public ConflictException()
            : base(HttpStatusCode.Conflict)
        {
        }

        public ConflictException(string message, Exception innerException = null)
            : base(HttpStatusCode.Conflict, message, innerException)
        {
        }
    }
}
