/*
 * Asks the service for its ping reply and maps the JSON Response field to a status: OK gives
 * Available, UPGRADING gives Upgrading, and any other value gives Unknown. Any exception, such as
 * a network error, unreadable JSON or a null reply, also yields Unknown, so GetStatus does not
 * throw.
 */
using Newtonsoft.Json;
using Dorlavex.Sync.Client.SyncApi.Exceptions;
using Dorlavex.SyncApi.Shared;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client.SyncApi
{
    public class ServiceChecker : IServiceChecker
    {
        public ServiceChecker(HttpClient httpClient)
        {
            HttpClient = httpClient;
        }

        private HttpClient HttpClient { get; }

        public async Task<ServiceStatus> GetStatus()
        {
            try
            {
                // The raw HttpClient is used, so a non-success status is not thrown and its body
                // is parsed like any other. A body that doesn't match PingResponse then lands in
                // the catch or in the Unknown branch.
                var pingResponseString = await (await HttpClient.GetAsync("ping")).Content.ReadAsStringAsync();
                var pingResponse = JsonConvert.DeserializeObject<PingResponse>(pingResponseString);

                // Returning Unknown instead of Offline, as we were able to contact the service.
                return pingResponse.Response switch
                {
                    "OK" => ServiceStatus.Available,
                    "UPGRADING" => ServiceStatus.Upgrading,
                    _ => ServiceStatus.Unknown,
                };
            }
            catch (Exception)
            {
                return ServiceStatus.Unknown;
            }
        }
    }
}
