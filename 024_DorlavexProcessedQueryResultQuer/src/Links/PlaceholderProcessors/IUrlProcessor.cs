namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links.PlaceholderProcessors
{
    /// <summary>
    /// Fills one kind of placeholder in a link URL.
    /// </summary>
    internal interface IUrlProcessor
    {
        string Process(string url);
    }
}
