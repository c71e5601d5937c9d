/*
 * Forwards an HttpRequestMessage asynchronously and returns a string, plus a flag that decides
 * whether to forward at all.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Dorlavex.Controllers.API.Rebates
{
    public interface IDorlavexRebatesWebClient
    {
        Task<string> SendRequest(HttpRequestMessage originalRequest);

        bool ShouldProxyToDorlavexRebatesWeb();
    }
}
