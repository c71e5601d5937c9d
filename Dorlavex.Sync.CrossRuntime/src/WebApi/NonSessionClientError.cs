namespace Dorlavex.Sync.CrossRuntime.WebApi
{
    /// <summary>
    /// Body of api/sources/{id}/non-session-client-error: an error the client hit outside a sync
    /// session.
    /// </summary>
    public class NonSessionClientError
    {
        public string Message { get; set; }
    }
}
