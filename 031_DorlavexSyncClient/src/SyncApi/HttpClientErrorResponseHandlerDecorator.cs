/*
 * Wraps another IHttpClient so that each request method forwards its call unchanged and then runs
 * the returned response through one shared check. A success status hands the response back as is.
 * Any other status reads the body as text and throws. Bad gateway, unauthorized and internal
 * server error each get a dedicated exception, and everything else gets a general
 * HttpResponseException carrying the status code. Callers above this layer can treat any returned
 * response as successful and branch on exception type or status code instead.
 */
using Dorlavex.Sync.Client.SyncApi.Exceptions;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client.SyncApi
{
    internal class HttpClientErrorResponseHandlerDecorator : IHttpClient
    {
        public HttpClientErrorResponseHandlerDecorator(IHttpClient decorated)
        {
            Decorated = decorated;
        }

        /// <summary>
        /// The wrapped client that does the actual transport. It is stored without a null check, so
        /// a null here surfaces as a NullReferenceException on the first request rather than at
        /// construction.
        /// </summary>
        private IHttpClient Decorated { get; }

        public async Task<HttpResponseMessage> DeleteAsync(string requestUri,
            System.Threading.CancellationToken cancellationToken = default)
        {
            // The inner await finishes the request before the check runs. Exceptions raised by the
            // wrapped client itself, such as cancellation or connection failures, pass straight
            // through because only a returned response is inspected.
            return await CheckForResponseErrorAsync(await Decorated.DeleteAsync(requestUri, cancellationToken));
        }

        public async Task<HttpResponseMessage> GetAsync(string requestUri,
            System.Threading.CancellationToken cancellationToken = default)
        {
            return await CheckForResponseErrorAsync(await Decorated.GetAsync(requestUri, cancellationToken));
        }

        public async Task<HttpResponseMessage> PatchJsonAsync<TValue>(string requestUri, TValue value,
            System.Threading.CancellationToken cancellationToken = default)
        {
            return await CheckForResponseErrorAsync(await Decorated.PatchJsonAsync(requestUri, value, cancellationToken));
        }

        public async Task<HttpResponseMessage> PostAsync(string requestUri,
            System.Threading.CancellationToken cancellationToken = default)
        {
            return await CheckForResponseErrorAsync(await Decorated.PostAsync(requestUri, cancellationToken));
        }

        public async Task<HttpResponseMessage> PostJsonAsync<TValue>(string requestUri, TValue value,
            System.Threading.CancellationToken cancellationToken = default)
        {
            return await CheckForResponseErrorAsync(await Decorated.PostJsonAsync(requestUri, value, cancellationToken));
        }

        public async Task<HttpResponseMessage> PostFileAsync(string requestUri, string filePath,
            System.Threading.CancellationToken cancellationToken = default)
        {
            return await CheckForResponseErrorAsync(await Decorated.PostFileAsync(requestUri, filePath, cancellationToken));
        }

        public async Task<HttpResponseMessage> PutJsonAsync<TValue>(string requestUri, TValue value,
            System.Threading.CancellationToken cancellationToken = default)
        {
            return await CheckForResponseErrorAsync(await Decorated.PutJsonAsync(requestUri, value, cancellationToken));
        }

        public async Task<HttpResponseMessage> HeadAsync(string requestUri,
            System.Threading.CancellationToken cancellationToken = default)
        {
            return await CheckForResponseErrorAsync(await Decorated.HeadAsync(requestUri, cancellationToken));
        }

        public async Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content,
            System.Threading.CancellationToken cancellationToken = default)
        {
            return await CheckForResponseErrorAsync(await Decorated.PostAsync(requestUri, content, cancellationToken));
        }

        public async Task<HttpResponseMessage> PostFileAsync(string requestUri, byte[] bytes, string partName,
            System.Threading.CancellationToken cancellationToken = default)
        {
            return await CheckForResponseErrorAsync(await Decorated.PostFileAsync(requestUri, bytes, partName, cancellationToken));
        }

        private static async Task<HttpResponseMessage> CheckForResponseErrorAsync(HttpResponseMessage response)
        {
            // IsSuccessStatusCode covers 200 to 299, so for example 204 returns here while 304 or
            // 404 fall through to an exception.
            if (response.IsSuccessStatusCode)
                return response;

            var statusCode = response.StatusCode;
            var reasonPhrase = response.ReasonPhrase;
            // The body is read only on the failure path and travels inside the exception, so the
            // server's own error text is kept for whoever catches it.
            var content = await response.Content.ReadAsStringAsync();

            // For a reason phrase of Bad Gateway this gives An error occurred while communicating
            // with the server: 'Bad Gateway'. A null reason phrase concatenates as empty, giving
            // ''.
            var message = "An error occurred while communicating with the server: '" + reasonPhrase + "'.";

            // The three specific checks come before the fallback, and their exceptions are not
            // given the status code because the exception type already identifies it.
            if (statusCode == HttpStatusCode.BadGateway)
                throw BadGatewayException(message, reasonPhrase, content);

            if (statusCode == HttpStatusCode.Unauthorized)
                throw NotAuthorisedException(message, reasonPhrase, content);

            if (statusCode == HttpStatusCode.InternalServerError)
                throw UncategorizedServerSideException(message, reasonPhrase, content);

            // Any other failure, for example 404, lands here with its status code kept, which is
            // what lets SyncApiClient filter on HttpStatusCode.NotFound and return null for a
            // missing source or high-water mark.
            throw DefaultException(message, statusCode, reasonPhrase, content);
        }

        private static HttpResponseException DefaultException(string message, HttpStatusCode statusCode, string reasonPhrase,
            string content)
        {
            return new HttpResponseException(message, statusCode, reasonPhrase, content);
        }

        private static NotAuthorisedException NotAuthorisedException(string message, string reasonPhrase, string content)
        {
            // Only the unauthorized case extends the shared message, adding a hint about the
            // username and password sent in the Basic header.
            message += " Check username and password are correct.";
            return new NotAuthorisedException(message, reasonPhrase, content);
        }

        private static UncategorizedServerSideException UncategorizedServerSideException(string message, string reasonPhrase,
            string content)
        {
            return new UncategorizedServerSideException(message, reasonPhrase, content);
        }

        private static BadGatewayException BadGatewayException(string message, string reasonPhrase, string content)
        {
            return new BadGatewayException(message, reasonPhrase, content);
        }
    }
}
