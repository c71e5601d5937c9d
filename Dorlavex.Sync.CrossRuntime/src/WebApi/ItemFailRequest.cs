namespace Dorlavex.Sync.CrossRuntime.WebApi
{
    /// <summary>
    /// Body of api/items/{id}/fail.
    /// </summary>
    public class ItemFailRequest
    {
        public string Message { get; set; }
    }
}
