namespace Dorlavex.Models.ProcessedQueryResult
{
    /// <summary>
    /// A measure column of a processed query result.
    /// </summary>
    public interface IMeasureColumn : IColumn
    {
        bool IsPercentage { get; }
    }
}
