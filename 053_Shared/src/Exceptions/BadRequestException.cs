using System;
using System.Net;

namespace Shared.Exceptions
{
    /// <summary>
    /// The request is not valid. Answered with BadRequest.
    /// </summary>
    public class BadRequestException : SharedException
    {
        public BadRequestException()
            : base(HttpStatusCode.BadRequest)
        {
        }

        public BadRequestException(string message, Exception innerException = null)
            : base(HttpStatusCode.BadRequest, message, innerException)
        {
        }
    }
}
