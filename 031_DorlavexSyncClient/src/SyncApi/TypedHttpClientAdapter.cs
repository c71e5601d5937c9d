/*
 * Turns typed calls into requests on an IHttpClient: each method passes its verb, its URI and a
 * send delegate to SendAsync, which publishes the call, awaits the delegate and, on an
 * HttpResponseException, publishes the error and rethrows. Methods with a typed result then read
 * the body through ReadAsync, which deserializes JSON with Newtonsoft.Json. Instances come only
 * from the two static factories, because the constructor is private; both factories use the same
 * SendAsync path and differ only in the bus they pass.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dorlavex.Sync.Client.Events;
using Dorlavex.Sync.Client.SyncApi.Exceptions;
using Newtonsoft.Json;
using Shared.EventBus;

namespace Dorlavex.Sync.Client.SyncApi
{
    /// <summary>
    /// Turns typed calls into JSON requests on an IHttpClient and reads JSON responses back.
    /// Created with notification, it publishes an ApiMethodCalledEvent before each call and an
    /// ApiErrorResponseEvent for each failing response (then rethrows).
    /// </summary>
    internal class TypedHttpClientAdapter : ITypedHttpClient
    {
        /// <summary>
        /// A missing HTTP client is rejected at once; a null bus becomes a NullEventBus, so later
        /// Notify calls need no null check.
        /// </summary>
        private TypedHttpClientAdapter(IHttpClient httpClient, IEventBus eventBus)
        {
            HttpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            EventBus = eventBus ?? new NullEventBus();
        }

        private IHttpClient HttpClient { get; }

        private IEventBus EventBus { get; }

        /// <summary>
        /// Passes a null bus, so this instance publishes to the NullEventBus that the constructor
        /// puts in its place.
        /// </summary>
        public static ITypedHttpClient Create(IHttpClient httpClient) => new TypedHttpClientAdapter(httpClient, null);

        public static ITypedHttpClient CreateWithNotification(IHttpClient httpClient, IEventBus eventBus) => new TypedHttpClientAdapter(httpClient, eventBus);

        public Task DeleteAsync(string requestUri)
        {
            return SendAsync("DELETE", requestUri, () => HttpClient.DeleteAsync(requestUri));
        }

        public async Task<TResponse> GetAsync<TResponse>(string requestUri)
        {
            var response = await SendAsync("GET", requestUri, () => HttpClient.GetAsync(requestUri));
            return await ReadAsync<TResponse>(response);
        }

        public async Task<HttpResponseMessage> HeadAsync(Uri requestUri, CancellationToken cancellationToken)
        {
            try
            {
                // SendAsync has already published an ApiErrorResponseEvent before this catch turns
                // the exception into a response, so a missing resource still shows up on the bus
                // as an API error.
                return await SendAsync("HEAD", requestUri.AbsoluteUri, () => HttpClient.HeadAsync(requestUri.AbsoluteUri, cancellationToken));
            }
            catch (HttpResponseException ex)
            {
                // A HEAD only asks whether something exists: its status is the answer, not a failure.
                return new HttpResponseMessage(ex.StatusCode) { ReasonPhrase = ex.ReasonPhrase };
            }
        }

        public async Task<TResponse> PatchAsync<TRequest, TResponse>(string requestUri, TRequest body)
        {
            var response = await SendAsync("PATCH", requestUri, () => HttpClient.PatchJsonAsync(requestUri, body));
            return await ReadAsync<TResponse>(response);
        }

        public Task PostAsync(string requestUri)
        {
            return SendAsync("POST", requestUri, () => HttpClient.PostAsync(requestUri));
        }

        public Task PostAsync<TRequest>(string requestUri, TRequest body)
        {
            return SendAsync("POST", requestUri, () => HttpClient.PostJsonAsync(requestUri, body));
        }

        public async Task<TResponse> PostAsync<TRequest, TResponse>(string requestUri, TRequest body)
        {
            var response = await SendAsync("POST", requestUri, () => HttpClient.PostJsonAsync(requestUri, body));
            return await ReadAsync<TResponse>(response);
        }

        public Task PostFileAsync(string requestUri, byte[] bytes, string partName, CancellationToken cancellationToken)
        {
            return SendAsync("POST", requestUri, () => HttpClient.PostFileAsync(requestUri, bytes, partName, cancellationToken));
        }

        public Task PostXMLAsync(string requestUri, string xml, string fileName, CancellationToken cancellationToken)
        {
            return SendAsync("POST", requestUri, async () =>
            {
                // The service takes the sync file as an XML body, its name in Content-Disposition.
                using (var content = new StringContent(xml, Encoding.UTF8, "application/xml"))
                {
                    content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = fileName };
                    // The await stays inside the using block so the content is disposed only after
                    // the request finishes; returning the task directly would dispose the body
                    // before it was sent.
                    return await HttpClient.PostAsync(requestUri, content, cancellationToken);
                }
            });
        }

        private async Task<HttpResponseMessage> SendAsync(string httpMethod, string requestUri, Func<Task<HttpResponseMessage>> send)
        {
            // The call event is published before the request, so it goes out even when the request
            // then throws.
            EventBus.Notify(new ApiMethodCalledEvent { HttpMethod = httpMethod, RequestUri = requestUri });
            try
            {
                return await send();
            }
            catch (HttpResponseException ex)
            {
                // Only HttpResponseException is caught here; any other exception, such as a failed
                // connection, reaches the caller with no error event.
                EventBus.Notify(new ApiErrorResponseEvent
                {
                    HttpMethod = httpMethod,
                    RequestUri = requestUri,
                    StatusCode = ex.StatusCode,
                    Message = ex.Message,
                    ResponseContent = ex.ResponseContent
                });
                throw;
            }
        }

        private static async Task<TResponse> ReadAsync<TResponse>(HttpResponseMessage response)
        {
            var content = response.Content == null ? null : await response.Content.ReadAsStringAsync();
            // A missing body and an empty string both return default(TResponse): null for a class,
            // 0 for an int.
            if (string.IsNullOrEmpty(content))
            {
                return default;
            }
            return JsonConvert.DeserializeObject<TResponse>(content);
        }
    }
}
