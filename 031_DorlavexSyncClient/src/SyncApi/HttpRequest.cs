/*
 * Shared request description: a target URI, a cancellation token that defaults to none, and a
 * retry flag that defaults to on.
 */
using System.Threading;
using Dorlavex.Sync.Client.SyncApi.Exceptions;

namespace Dorlavex.Sync.Client.SyncApi
{
    public class HttpRequest
    {
        public string RequestUri { get; set; }

        public CancellationToken CancellationToken { get; set; } = CancellationToken.None;

        public bool Retry { get; set; } = true;
    }
}
