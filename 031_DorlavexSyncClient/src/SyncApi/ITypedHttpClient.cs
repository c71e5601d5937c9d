/*
 * Declares the typed calls made to the service: string URIs go in, request bodies are passed as
 * TRequest and results come back as TResponse, with file and XML uploads as separate calls.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client.SyncApi
{
    /// <summary>
    /// Calls to the service with JSON request and response bodies as typed values.
    /// </summary>
    public interface ITypedHttpClient
    {
        Task DeleteAsync(string requestUri);

        Task<TResponse> GetAsync<TResponse>(string requestUri);

        /// <summary>
        /// The only call that takes a Uri and returns the raw response, so the caller reads its
        /// status code directly.
        /// </summary>
        Task<HttpResponseMessage> HeadAsync(Uri requestUri, CancellationToken cancellationToken);

        Task<TResponse> PatchAsync<TRequest, TResponse>(string requestUri, TRequest body);

        Task PostAsync(string requestUri);

        Task PostAsync<TRequest>(string requestUri, TRequest body);

        Task<TResponse> PostAsync<TRequest, TResponse>(string requestUri, TRequest body);

        Task PostFileAsync(string requestUri, byte[] bytes, string partName, CancellationToken cancellationToken);

        Task PostXMLAsync(string requestUri, string xml, string fileName, CancellationToken cancellationToken);
    }
}
