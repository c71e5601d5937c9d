namespace Dorlavex.Sync.CrossRuntime.WebApi
{
    /// <summary>
    /// Body of api/items/{id}/end. WarningCount is null when the client counted none.
    /// </summary>
    public class ItemEndRequest
    {
        public int? WarningCount { get; set; }
    }
}
