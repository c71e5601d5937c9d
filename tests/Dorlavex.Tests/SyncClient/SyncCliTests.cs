/*
 * Runs the DorlavexSyncCLI program as a separate process on a .sync file and checks its exit code
 * and what reached a fake service. FakeSyncService keeps sources and items in lists and gives them
 * ids by position. It answers by matching method and path against anchored regular expressions,
 * captures the start request's body and unzips each uploaded part for the test to read. RunCli
 * starts the program directly or under Mono and returns its output for failure messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Dorlavex.Sync.Client;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Newtonsoft.Json;
using Xunit;

namespace Dorlavex.Tests.SyncClient
{
    /// <summary>
    /// DorlavexSyncCLI.exe run as a program on a .sync file, against an HttpListener on 127.0.0.1 that
    /// answers the sync API routes as 013's SourcesController, ItemsController and ConfigurationController do.
    /// </summary>
    public class SyncCliTests
    {
        private sealed class FakeSyncService : IDisposable
        {
            /// <summary>
            /// One listener serves every route.
            /// </summary>
            private readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// Ids are list position plus one, so routes carrying an id index the list at id minus
            /// one.
            /// </summary>
            private readonly List<SourceDto> sources = new List<SourceDto>();
            private readonly List<ItemDto> items = new List<ItemDto>();

            public FakeSyncService()
            {
                // Port 0 makes the OS choose a free port; the TcpListener is stopped so the
                // HttpListener can bind the same one.
                var portFinder = new TcpListener(IPAddress.Loopback, 0);
                portFinder.Start();
                Url = $"http://127.0.0.1:{((IPEndPoint)portFinder.LocalEndpoint).Port}/";
                portFinder.Stop();
                listener.Prefixes.Add(Url);
                listener.Start();
                // The serving loop runs in the background unawaited and ends when Dispose stops
                // the listener.
                Task.Run(ServeAsync);
            }

            public string Url { get; }
            /// <summary>
            /// Raw JSON body of the last POST to a source's start route.
            /// </summary>
            public string StartRequest { get; private set; }
            /// <summary>
            /// Text of every file unzipped from uploaded parts, in arrival order.
            /// </summary>
            public List<string> PartFiles { get; } = new List<string>();

            private async Task ServeAsync()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
                    var request = context.Request;
                    byte[] body;
                    // The body is kept as bytes because part uploads are binary multipart content.
                    using (var buffer = new MemoryStream()) { request.InputStream.CopyTo(buffer); body = buffer.ToArray(); }
                    // Only the name query value is passed on, for the lookup of a source by name.
                    var (status, answer) = Answer(request.HttpMethod, request.Url.AbsolutePath, request.QueryString["name"], request.ContentType, body);
                    context.Response.StatusCode = (int)status;
                    // A null answer sends the status with an empty body.
                    if (answer != null)
                    {
                        var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                        context.Response.ContentType = "application/json";
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    context.Response.Close();
                }
            }

            private (HttpStatusCode, object) Answer(string method, string path, string name, string contentType, byte[] body)
            {
                var json = Encoding.UTF8.GetString(body);
                // Patterns are anchored at both ends of the method-plus-path string, so GET
                // /api/sources does not also match its longer paths.
                Match route(string pattern) => Regex.Match(method + " " + path, "^" + pattern + "$");
                Match m;
                // Version and ping match on path alone, whatever the method.
                if (path == "/version") return (HttpStatusCode.OK, "12.6.0.0");
                if (path == "/ping") return (HttpStatusCode.OK, new { Response = "OK" });
                if (route("GET /api/sources").Success)
                {
                    // InterimSourceRepository.GetByName throws NotFoundException: 404.
                    var found = sources.SingleOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
                    // A found source is returned whole as the DTO.
                    return found == null ? (HttpStatusCode.NotFound, new { Message = "SourceDto not found." }) : (HttpStatusCode.OK, found);
                }
                if (route("POST /api/sources").Success)
                {
                    var source = JsonConvert.DeserializeObject<SourceDto>(json);
                    source.ID = sources.Count + 1;
                    source.Status = "Available";
                    sources.Add(source);
                    return (HttpStatusCode.OK, source);
                }
                if ((m = route(@"GET /api/sources/(\d+)")).Success) return (HttpStatusCode.OK, sources[int.Parse(m.Groups[1].Value) - 1]);
                if ((m = route(@"GET /api/sources/(\d+)/items")).Success) return (HttpStatusCode.OK, items.Where(i => i.SourceID == int.Parse(m.Groups[1].Value)));
                if ((m = route(@"POST /api/sources/(\d+)/items")).Success)
                {
                    var item = JsonConvert.DeserializeObject<ItemDto>(json);
                    item.ID = items.Count + 1;
                    item.SourceID = int.Parse(m.Groups[1].Value);
                    item.Status = "New";
                    items.Add(item);
                    return (HttpStatusCode.OK, item);
                }
                // No return follows, so start, part upload and process requests all fall through
                // to the final 204 after recording what they need.
                if (route(@"POST /api/sources/\d+/start").Success) StartRequest = json;
                if ((m = route(@"(GET|PATCH) /api/items/(\d+)")).Success)
                {
                    var item = items[int.Parse(m.Groups[2].Value) - 1];
                    // PATCH applies the fields present in the JSON onto the stored item, then
                    // returns it like GET.
                    if (m.Groups[1].Value == "PATCH") JsonConvert.PopulateObject(json, item);
                    return (HttpStatusCode.OK, item);
                }
                // An empty list: no parts are stored yet.
                if (route(@"GET /api/items/\d+/parts").Success) return (HttpStatusCode.OK, new ItemPartMetadata[0]);
                // Each upload adds its zip's files to PartFiles.
                if (route(@"POST /api/items/\d+/parts/\d+").Success) PartFiles.AddRange(Unzip(contentType, body));
                // Processing marks the item Available.
                if ((m = route(@"POST /api/items/(\d+)/process")).Success) items[int.Parse(m.Groups[1].Value) - 1].Status = "Available";
                return (HttpStatusCode.NoContent, null);
            }

            /// <summary>The files of the zip that the multipart body's one file part holds.</summary>
            private static IEnumerable<string> Unzip(string contentType, byte[] body)
            {
                // The boundary from Content-Type, trimmed of quotes and prefixed with the CRLF and
                // two dashes that precede each later delimiter in the body.
                var boundary = "\r\n--" + contentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim('"');
                // Code page 28591 maps each byte to one char, so the string offsets found below
                // are also byte offsets into body.
                var text = Encoding.GetEncoding(28591).GetString(body);
                // The first blank line ends the first part's headers, and its content runs from
                // four bytes later to the next boundary, so only that part is read.
                var start = text.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4;
                var end = text.IndexOf(boundary, start, StringComparison.Ordinal);
                using (var zip = new ZipArchive(new MemoryStream(body, start, end - start)))
                {
                    // Entries are read into a list before the archive is disposed, since lazy
                    // reading after the using block would find it closed.
                    return zip.Entries.Select(e => new StreamReader(e.Open()).ReadToEnd()).ToList();
                }
            }

            /// <summary>
            /// Stopping the listener makes the pending GetContextAsync throw, which ends
            /// ServeAsync.
            /// </summary>
            public void Dispose() => listener.Stop();
        }

        /// <summary>Runs the program; its exit code, and what it wrote, for a failure's message.</summary>
        private static (int exitCode, string output) RunCli(params string[] args)
        {
            // CodeBase: the runner may load a shadow copy, away from the program's neighbours.
            var exe = new Uri(typeof(DorlavexSyncCLI.Program).Assembly.CodeBase).LocalPath;
            // Under Mono the runtime starts with the exe as its first argument; elsewhere the exe
            // runs itself.
            var startInfo = new ProcessStartInfo(Type.GetType("Mono.Runtime") != null ? "mono" : exe)
            {
                Arguments = (Type.GetType("Mono.Runtime") != null ? "\"" + exe + "\" " : "") + string.Join(" ", args.Select(a => "\"" + a + "\"")),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(startInfo))
            {
                // Standard error is read asynchronously while standard output is read to its end,
                // so neither pipe fills and blocks the program.
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                // A two-minute limit makes a hung program fail the test instead of stalling the
                // run.
                Assert.True(process.WaitForExit(120000), "DorlavexSyncCLI did not finish");
                // Error text follows output in the failure message.
                return (process.ExitCode, output + error.Result);
            }
        }

        [Fact]
        public void A_csv_source_is_synced_to_the_service_and_the_program_exits_with_0()
        {
            using (var folder = new TempFolder())
            using (var service = new FakeSyncService())
            {
                // 031 names its work folder "<folder>\<name>_Files": on Linux one entry beside the .sync file's
                // folder, so that folder is a subfolder of the temporary one.
                Directory.CreateDirectory(folder.File("source"));
                var csv = folder.File("source", "sales.csv");
                // The header types Units as N0; Region has no type.
                File.WriteAllText(csv, "Region,N0:Units\nNorth,12\nSouth,7\n");
                // The data source points the program at the fake service, and ToXML gives the
                // .sync file's content.
                var dataSource = new DataSource { Name = "Sales", ServiceUrl = service.Url, ServiceUsername = "sync", ServicePassword = "secret" };
                dataSource.DataItems.Add(new FileDataItem(csv, false) { Name = "sales", Guid = Guid.NewGuid() });
                var syncFile = folder.File("source", "sales.sync");
                File.WriteAllText(syncFile, dataSource.ToXML());

                var (exitCode, output) = RunCli(syncFile);

                // The program's combined output becomes the assertion message when the exit code
                // is not 0.
                Assert.True(exitCode == 0, output);
                // The part file may start with a byte-order mark, which is stripped. Lines split
                // on CRLF or LF with empty ones dropped.
                var lines = Assert.Single(service.PartFiles).TrimStart('\uFEFF').Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                // After the header, each row is pipe-separated with every value quoted, numbers
                // included.
                Assert.Equal(new[] { "\"North\"|\"12\"", "\"South\"|\"7\"" }, lines.Skip(1));
                // The start request's JSON names the client and its version.
                Assert.Contains("\"ClientName\":\"DorlavexSyncCLI\",\"ClientVersion\":\"12.6.0.0\"", service.StartRequest);
            }
        }

        [Fact]
        public void An_unreadable_sync_file_gives_a_non_zero_exit_code()
        {
            using (var folder = new TempFolder())
            {
                var syncFile = folder.File("broken.sync");
                // Plain text where a serialized data source is expected.
                File.WriteAllText(syncFile, "not a sync file");

                // Any non-zero exit code passes.
                Assert.NotEqual(0, RunCli(syncFile).exitCode);
            }
        }
    }
}
