/*
 * Declares the HTTP calls the sync API client sends: get, delete and head; empty or raw-content
 * posts; JSON bodies for post, put and patch; and file uploads. Every call returns the
 * HttpResponseMessage for the caller to inspect. Every call takes an optional cancellation token
 * that defaults to none.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client.SyncApi
{
    /// <summary>
    /// The HTTP calls the sync API client makes, relative to the service's base address.
    /// </summary>
    internal interface IHttpClient
    {
        Task<HttpResponseMessage> DeleteAsync(string requestUri, CancellationToken cancellationToken = default);

        Task<HttpResponseMessage> GetAsync(string requestUri, CancellationToken cancellationToken = default);

        Task<HttpResponseMessage> PatchJsonAsync<TValue>(string requestUri, TValue value, CancellationToken cancellationToken = default);

        Task<HttpResponseMessage> PostAsync(string requestUri, CancellationToken cancellationToken = default);

        /// <summary>
        /// Posts content the caller has already built, unlike the JSON overloads, which take a
        /// typed value.
        /// </summary>
        Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content, CancellationToken cancellationToken = default);

        Task<HttpResponseMessage> PostJsonAsync<TValue>(string requestUri, TValue value, CancellationToken cancellationToken = default);

        Task<HttpResponseMessage> PostFileAsync(string requestUri, string filePath, CancellationToken cancellationToken = default);

        /// <summary>
        /// Uploads bytes already in memory under the given part name, instead of reading a file
        /// from a path.
        /// </summary>
        Task<HttpResponseMessage> PostFileAsync(string requestUri, byte[] bytes, string partName, CancellationToken cancellationToken = default);

        Task<HttpResponseMessage> PutJsonAsync<TValue>(string requestUri, TValue value, CancellationToken cancellationToken = default);

        Task<HttpResponseMessage> HeadAsync(string requestUri, CancellationToken cancellationToken = default);
    }
}
