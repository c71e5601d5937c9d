/*
 * Request description that adds a local file path to the shared HttpRequest settings.
 */
namespace Dorlavex.Sync.Client.SyncApi
{
    public class HttpFileRequest : HttpRequest
    {
        public string FilePath { get; set; }
    }
}
