namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links
{
    /// <summary>
    /// Turns an internal link value (a database, favourite or dashboard named in the link) into the URL it opens.
    /// </summary>
    public interface IInternalLinkHelper
    {
        string GetInternalLinkUrl(string linkValue);
    }
}
