namespace Dorlavex.Sync.CrossRuntime.WebApi
{
    /// <summary>
    /// Body of api/sources/{id}/start: which client starts the sync.
    /// </summary>
    public class SourceStartRequest
    {
        public string ClientHostname { get; set; }

        public string ClientName { get; set; }

        public string ClientVersion { get; set; }
    }
}
