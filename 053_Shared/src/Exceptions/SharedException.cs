using System;
using System.Net;

namespace Shared.Exceptions
{
    /// <summary>
    /// Base of the expected failures (not found, not valid, not authorised...). Each carries the
    /// HTTP response the web layer returns for it.
    /// </summary>
    public abstract class SharedException : Exception
    {
        protected SharedException(HttpStatusCode statusCode, string message = null, Exception innerException = null)
            : base(message ?? statusCode.ToString(), innerException)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }

        /// <summary>
        /// The status code with <see cref="ResponseBody"/>, built on each read.
        /// </summary>
        public HttpExceptionResponse ExceptionResponse => new HttpExceptionResponse(StatusCode, ResponseBody);

        /// <summary>
        /// The body sent with the status code; by default the message.
        /// </summary>
        protected virtual object ResponseBody => new { Message };
    }
}
