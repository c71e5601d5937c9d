using System;
using System.Net;

namespace Dorlavex.Sync.Client.SyncApi.Exceptions
{
    /// <summary>
    /// 401 from the service: the username or password is wrong.
    /// </summary>
    [Serializable]
    public class NotAuthorisedException : HttpResponseException
    {
        public NotAuthorisedException(string message, string reasonPhrase, string responseContent)
            : base(message, HttpStatusCode.Unauthorized, reasonPhrase, responseContent)
        {
        }
    }
}
