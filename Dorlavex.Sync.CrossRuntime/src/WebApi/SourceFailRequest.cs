namespace Dorlavex.Sync.CrossRuntime.WebApi
{
    /// <summary>
    /// Body of api/sources/{id}/fail.
    /// </summary>
    public class SourceFailRequest
    {
        public string Message { get; set; }
    }
}
