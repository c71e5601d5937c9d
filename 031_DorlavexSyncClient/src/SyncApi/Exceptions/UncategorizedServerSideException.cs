/*
 * Wraps an HTTP 500 answer as an HttpResponseException with a fixed status code.
 */
using System;
using System.Net;

namespace Dorlavex.Sync.Client.SyncApi.Exceptions
{
    /// <summary>
    /// 500 from the service.
    /// </summary>
    [Serializable]
    public class UncategorizedServerSideException : HttpResponseException
    {
        /// <summary>
        /// Callers pass only the message, reason phrase and body. The status code is always
        /// InternalServerError.
        /// </summary>
        public UncategorizedServerSideException(string message, string reasonPhrase, string responseContent)
            : base(message, HttpStatusCode.InternalServerError, reasonPhrase, responseContent)
        {
        }
    }
}
