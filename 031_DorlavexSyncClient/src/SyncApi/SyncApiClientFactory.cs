/*
 * Builds the two sync API clients, each over its own configured System.Net.Http.HttpClient. The
 * full client stacks, from the transport up, an error-to-exception layer, a typed adapter that
 * publishes notifications on the event bus, a retry layer, and a service-check layer. That
 * outermost layer shares the raw HttpClient with a ServiceChecker. The lite client first validates
 * the data source settings and returns null when they are unusable. It then uses a shorter timeout
 * and only the error layer and typed adapter, with no retrying or service checking.
 */
using Shared.EventBus;
using Shared.Logging.Logger;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;

namespace Dorlavex.Sync.Client.SyncApi
{
    public class SyncApiClientFactory : ISyncApiClientFactory
    {
        /// <summary>
        /// Create an ISyncApiClient that can call a wide range of service endpoints with an extended timeout and fault tolerant behaviours.
        /// </summary>
        public ISyncApiClient CreateClient(Uri url, string username, string password, ISyncClientInfo syncClientInfo, ILogger logger, IEventBus eventBus, CancellationToken cancellationToken = default)
        {
            HttpClient httpClient = CreateSystemNetHttpClient(url, username, password, syncClientInfo);

            // Errors become typed exceptions right above the transport, so the retry and
            // service-check layers stacked on top see exceptions rather than failed responses.
            var client = new HttpClientErrorResponseHandlerDecorator(new Api.HttpClient(httpClient));

            // Given the raw client, so the ping bypasses the error layer and can read a reply body
            // whatever its status.
            var serviceChecker = new ServiceChecker(httpClient);

           var typedHttpClient = new TypedHttpClientServiceCheckerDecorator(new TypedHttpClientRetryDecorator(TypedHttpClientAdapter.CreateWithNotification(client, eventBus), logger, eventBus), serviceChecker, eventBus, cancellationToken);

            var wordSizeProvider = new EnvironmentWordSizeProvider();
            var brandingProvider = new Branding.ConstantBrandProvider();

            return new SyncApiClient(typedHttpClient, wordSizeProvider, brandingProvider, cancellationToken);
        }

        /// <summary>
        /// Create an ISyncApiClient that supports a limited range of endpoints, for example real-time synchronisation, but outside a running session from a source instance.
        /// </summary>
        /// <param name="dataSource">An object containing the ServiceUrl, ServiceUsername and ServicePassword for a source.</param>
        public ISyncApiClient CreateLiteClient(IDataSource dataSource, ISyncClientInfo syncClientInfo, IEventBus eventBus, CancellationToken cancellationToken = default)
        {
            // Missing settings give null rather than an exception, so callers must check the
            // returned client.
            if (dataSource == null || string.IsNullOrEmpty(dataSource.ServiceUrl) || string.IsNullOrEmpty(dataSource.ServiceUsername) ||
                string.IsNullOrEmpty(dataSource.ServicePassword))
                return null;

            // Forcing one trailing slash makes relative paths such as api/sources resolve under
            // the configured path. A service URL ending in /sync and one ending in /sync/ both end
            // in /sync/ here, whereas without the slash the last segment would be replaced during
            // resolution.
            var urlIsValid = Uri.TryCreate(dataSource.ServiceUrl.TrimEnd('/') + "/", UriKind.Absolute, out var url);
            // Only absolute http and https addresses are accepted; an ftp or file address, for
            // example, returns null.
            if (!urlIsValid || (url.Scheme != Uri.UriSchemeHttp && url.Scheme != Uri.UriSchemeHttps))
                return null;

            var httpClient = CreateSystemNetHttpClient(url, dataSource.ServiceUsername, dataSource.ServicePassword, syncClientInfo, TimeSpan.FromMinutes(2));
            var client = TypedHttpClientAdapter.CreateWithNotification(new HttpClientErrorResponseHandlerDecorator(new Api.HttpClient(httpClient)), eventBus);

            var wordSizeProvider = new EnvironmentWordSizeProvider();
            var brandingProvider = new Branding.ConstantBrandProvider();

            return new SyncApiClient(client, wordSizeProvider, brandingProvider, cancellationToken);
        }

        private static HttpClient CreateSystemNetHttpClient(Uri url, string username, string password, ISyncClientInfo syncClientInfo, TimeSpan? timeout = null)
        {
            // Defaults to six minutes when no timeout is given, and the lite client passes two.
            var httpClient = new HttpClient { BaseAddress = url, Timeout = timeout ?? TimeSpan.FromMinutes(6) };

            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var userAgentValue = $"{syncClientInfo.GetName()}/{syncClientInfo.GetVersion()}";
            httpClient.DefaultRequestHeaders.Add("User-Agent", userAgentValue);

            // Basic credentials are the Base64 of user:password in ASCII, so user:pw becomes
            // dXNlcjpwdw==. Characters outside ASCII are encoded as '?' by Encoding.ASCII.
            var credentials = Encoding.ASCII.GetBytes(username + ":" + password);
            httpClient.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Basic", Convert.ToBase64String(credentials));

            return httpClient;
        }
    }
}
