using System;
using System.Net;

namespace Dorlavex.Sync.Client.SyncApi.Exceptions
{
    /// <summary>
    /// 502 from the service or a proxy in front of it, typically while it restarts.
    /// </summary>
    [Serializable]
    public class BadGatewayException : HttpResponseException
    {
        public BadGatewayException(string message, string reasonPhrase, string responseContent)
            : base(message, HttpStatusCode.BadGateway, reasonPhrase, responseContent)
        {
        }
    }
}
