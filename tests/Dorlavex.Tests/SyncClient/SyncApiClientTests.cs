/*
 * Tests the sync API client over real HTTP. CallAsync starts an HttpListener on a free loopback
 * port that records every request and gives each the same status and body. It runs one client call
 * and returns the result with the recorded requests. The tests cover the high-water-mark request's
 * method, path, body and Basic auth header, a 404 read as no mark, and a 401 surfacing as
 * NotAuthorisedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Dorlavex.Sync.Client;
using Dorlavex.Sync.Client.SyncApi;
using Dorlavex.Sync.Client.SyncApi.Exceptions;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.EventBus;
using Xunit;

namespace Dorlavex.Tests.SyncClient
{
    /// <summary>
    /// The sync API client against a local HTTP listener standing in for the server's
    /// ItemHighWaterMarkController (POST api/items/{id}/statistics/high-water-mark).
    /// </summary>
    public class SyncApiClientTests
    {
        /// <summary>
        /// Fixed client identity handed to the client factory.
        /// </summary>
        private sealed class ClientInfo : ISyncClientInfo
        {
            public string GetName() => "DorlavexSyncCLI";
            public Version GetVersion() => new Version(1, 2, 3);
        }

        /// <summary>
        /// One recorded request, with its body read in full before any response is sent.
        /// </summary>
        private sealed class Request
        {
            public string Method;
            public string Path;
            public string Body;
            public string Authorization;
        }

        private static async Task<(T result, List<Request> requests)> CallAsync<T>(HttpStatusCode status, string responseBody, Func<ISyncApiClient, Task<T>> call)
        {
            // Port 0 lets the OS pick a free port; the TcpListener is stopped at once so the
            // HttpListener can bind that port.
            var listenerForPort = new TcpListener(IPAddress.Loopback, 0);
            listenerForPort.Start();
            var port = ((IPEndPoint)listenerForPort.LocalEndpoint).Port;
            listenerForPort.Stop();

            var requests = new List<Request>();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                // The loop answers every request alike, so a call making several requests gets the
                // same reply each time. It ends when Stop makes GetContextAsync throw.
                var serving = Task.Run(async () =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
                        using (var reader = new StreamReader(context.Request.InputStream))
                        {
                            // The lock guards the list shared between the serving task and the
                            // test thread.
                            lock (requests) requests.Add(new Request { Method = context.Request.HttpMethod, Path = context.Request.Url.PathAndQuery, Body = reader.ReadToEnd(), Authorization = context.Request.Headers["Authorization"] });
                        }
                        context.Response.StatusCode = (int)status;
                        var bytes = Encoding.UTF8.GetBytes(responseBody);
                        context.Response.ContentType = "application/json";
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                });

                var client = new SyncApiClientFactory().CreateClient(new Uri($"http://127.0.0.1:{port}/"), "sync", "secret", new ClientInfo(), new WarningsLogger(), new EventBus());
                try
                {
                    // Each request is added before its response closes, so once the call returns
                    // its requests are all in the list.
                    return (await call(client), requests);
                }
                finally
                {
                    // Stopping in finally ends the serving loop even when the call throws, as in
                    // the 401 test.
                    listener.Stop();
                }
            }
        }

        /// <summary>
        /// One filter whose value must appear in the posted JSON.
        /// </summary>
        private static readonly List<HwmFilterDto> Filters = new List<HwmFilterDto> { new HwmFilterDto { SelectedHwmFilter = "Region", HwmFilterValue = "North" } };

        [Fact]
        public async Task High_water_mark_is_fetched_from_the_item_statistics_endpoint()
        {
            // The body is a JSON string whose content is a quoted SQL literal; the client returns
            // that content with its inner quotes kept.
            var (value, requests) = await CallAsync(HttpStatusCode.OK, "\"'2024-05-01'\"", client => client.GetHwmValueAsync(17, Filters));

            Assert.Equal("'2024-05-01'", value);
            var request = Assert.Single(requests);
            Assert.Equal("POST", request.Method);
            Assert.Equal("/api/items/17/statistics/high-water-mark", request.Path);
            Assert.Contains("\"HwmFilterValue\":\"North\"", request.Body);
            // Basic auth carries the base64 of username, colon and password.
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("sync:secret")), request.Authorization);
        }

        [Fact]
        public async Task No_stored_high_water_mark_reads_as_null()
        {
            // A 404 gives null, not an exception.
            var (value, _) = await CallAsync(HttpStatusCode.NotFound, "{}", client => client.GetHwmValueAsync(17, Filters));

            Assert.Null(value);
        }

        [Fact]
        public async Task Wrong_credentials_fail_at_once_as_not_authorised()
        {
            // The lambda returns 0 only to fit CallAsync's result type.
            await Assert.ThrowsAsync<NotAuthorisedException>(() =>
                CallAsync(HttpStatusCode.Unauthorized, "{}", async client => { await client.GetItemAsync(3); return 0; }));
        }
    }
}
