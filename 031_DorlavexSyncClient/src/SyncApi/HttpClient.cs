/*
 * Wraps a System.Net.Http.HttpClient with one helper per request style the sync API uses. JSON
 * bodies are serialized with Newtonsoft.Json into UTF-8 StringContent. File uploads go out as
 * multipart content with a form-data disposition on the part. Other requests carry no body or the
 * content the caller passes in. Most helpers funnel into SendAsync, which builds a relative
 * request URI for the wrapped client to resolve. The multipart and HEAD helpers instead hand their
 * string straight to the wrapped client. Only GetAsync turns a client-side timeout into a distinct
 * exception.
 */
using Flurl.Http.Content;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client.SyncApi.Api
{
    /// <summary>
    /// Wraps <see cref="HttpClient"/>.
    /// Intended to be overridden for more specialized requirements.
    /// </summary>
    internal class HttpClient : IHttpClient
    {
        /// <summary>
        /// Buffer size in bytes used when file or stream content is read for an upload.
        /// </summary>
        private const int FILE_BUFFER_SIZE = 4096;

        /// <summary>
        /// Nothing in this class disposes the injected client, so its lifetime and base address
        /// stay with whoever created it.
        /// </summary>
        public HttpClient(System.Net.Http.HttpClient client)
        {
            Client = client;
        }

        private System.Net.Http.HttpClient Client { get; }
        
        public async Task<HttpResponseMessage> DeleteAsync(string requestUri, CancellationToken cancellationToken = default)
        {
            return await SendAsync(requestUri, HttpMethod.Delete, null, cancellationToken);
        }

        public async Task<HttpResponseMessage> GetAsync(string requestUri, CancellationToken cancellationToken = default)
        {
            try
            {
                return await SendAsync(requestUri, HttpMethod.Get, null, cancellationToken);
            }
            catch (TaskCanceledException e) when (!cancellationToken.IsCancellationRequested)
            {
                throw new System.Exception("Request timed out.", e);
            }
        }

        public async Task<HttpResponseMessage> PatchJsonAsync<TValue>(string requestUri, TValue value, CancellationToken cancellationToken = default)
        {
            return await SendJsonAsync(requestUri, s_patchMethod, value, cancellationToken);
        }

        public Task<HttpResponseMessage> PostAsync(string requestUri, CancellationToken cancellationToken = default)
        {
            return SendAsync(requestUri, HttpMethod.Post, null, cancellationToken);
        }

        public async Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content, CancellationToken cancellationToken = default)
        {
            return await SendAsync(requestUri, HttpMethod.Post, content, cancellationToken);
        }

        public async Task<HttpResponseMessage> PostJsonAsync<TValue>(string requestUri, TValue value, CancellationToken cancellationToken = default)
        {
            return await SendJsonAsync(requestUri, HttpMethod.Post, value, cancellationToken);
        }

        /// <summary>
        /// The part name is the file name without its extension and the disposition file name is
        /// the full name, so "C:\data\items.csv" is sent as part "items" with file name
        /// "items.csv".
        /// </summary>
        public async Task<HttpResponseMessage> PostFileAsync(string requestUri, string filePath, CancellationToken cancellationToken = default)
        {
            return await PostMultipartAsync(requestUri, (mp) => {
                AddFileContentToMultipartContent(mp, Path.GetFileNameWithoutExtension(filePath), new FileContent(filePath, FILE_BUFFER_SIZE), Path.GetFileName(filePath));
            }, cancellationToken);
        }

        /// <summary>
        /// The MemoryStream is disposed only after the awaited post completes, because
        /// StreamContent reads from it while the request body is being sent.
        /// </summary>
        public async Task<HttpResponseMessage> PostFileAsync(string requestUri, byte[] bytes, string partName, CancellationToken cancellationToken = default)
        {
            using (var ms = new MemoryStream(bytes))
            {
                return await PostMultipartAsync(requestUri, (mp) => {
                    AddFileContentToMultipartContent(mp, Path.GetFileNameWithoutExtension(partName), new StreamContent(ms, FILE_BUFFER_SIZE), partName);
                }, cancellationToken);
            }
        }

        /// <summary>
        /// Callers add parts through the callback. The post then goes through the wrapped client's
        /// PostAsync with the uri string as given, so it may be absolute or relative.
        /// </summary>
        private Task<HttpResponseMessage> PostMultipartAsync(string uri, Action<MultipartContent> buildContent, CancellationToken cancellationToken = default)
        {
            var content = new MultipartContent();
            buildContent(content);

            return Client.PostAsync(uri, content, cancellationToken);
        }

        private static void AddFileContentToMultipartContent(MultipartContent multipartContent, string name, HttpContent content, string fileName)
        {
            // FileNameStar repeats the name in the RFC 5987 encoded form, so non-ASCII file names
            // are carried alongside the plain filename parameter.
            content.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = name,
                FileName = fileName,
                FileNameStar = fileName
            };

            multipartContent.Add(content);
        }

        public async Task<HttpResponseMessage> PutJsonAsync<TValue>(string requestUri, TValue value, CancellationToken cancellationToken = default)
        {
            return await SendJsonAsync(requestUri, HttpMethod.Put, value, cancellationToken);
        }

        /// <summary>
        /// Builds the request from the string directly, so unlike SendAsync it accepts absolute as
        /// well as relative URIs.
        /// </summary>
        public async Task<HttpResponseMessage> HeadAsync(string requestUri, CancellationToken cancellationToken = default)
        {
            var httpRequestMessage = new HttpRequestMessage(HttpMethod.Head, requestUri);
            return await Client.SendAsync(httpRequestMessage, cancellationToken);
        }
        
        /// <summary>
        /// The StringContent is disposed only after the response has been awaited. A null value
        /// serializes to the JSON literal null.
        /// </summary>
        private async Task<HttpResponseMessage> SendJsonAsync<TValue>(string relativeUri, HttpMethod method, TValue value, CancellationToken cancellationToken)
        {
            using (var stringContent = new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json"))
            {
                return await SendAsync(relativeUri, method, stringContent, cancellationToken);
            }
        }

        private async Task<HttpResponseMessage> SendAsync(string relativeUri, HttpMethod method, HttpContent httpContent, CancellationToken cancellationToken)
        {
            // UriKind.Relative makes an absolute requestUri throw UriFormatException. The wrapped
            // client then needs a BaseAddress to resolve the relative one.
            var request = new HttpRequestMessage
            {
                RequestUri = new Uri(relativeUri, UriKind.Relative),
                Content = httpContent,
                Method = method
            };
            
            return await Client.SendAsync(request, cancellationToken);
        }
        
        // HttpMethod.Patch doesn't exist before .NET 5.0, so construct it from the method name.
        private static readonly HttpMethod s_patchMethod = new HttpMethod("PATCH");
    }
}
