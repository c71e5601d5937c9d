namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing
{
    /// <summary>
    /// Builds the link template that opens a dashboard for a dimension's values.
    /// </summary>
    public interface ILinkTemplateGenerator
    {
        string ForIdAndString(int? id, string value);
    }
}
