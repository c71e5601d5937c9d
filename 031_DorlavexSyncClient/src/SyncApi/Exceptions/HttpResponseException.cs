using System;
using System.Net;

namespace Dorlavex.Sync.Client.SyncApi.Exceptions
{
    /// <summary>
    /// The service answered with a failing status code; carries the code, reason and body.
    /// </summary>
    [Serializable]
    public class HttpResponseException : Exception
    {
        public HttpResponseException(string message, HttpStatusCode statusCode, string reasonPhrase, string responseContent)
            : base(message)
        {
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
            ResponseContent = responseContent;
        }

        public HttpStatusCode StatusCode { get; }

        public string ReasonPhrase { get; }

        public string ResponseContent { get; }
    }
}
