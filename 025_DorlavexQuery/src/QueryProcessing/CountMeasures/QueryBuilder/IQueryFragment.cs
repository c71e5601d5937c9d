namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder
{
    /// <summary>
    /// A piece of SQL text that writes itself by handing itself to a shard collector.
    /// </summary>
    internal interface IQueryFragment
    {
        void Accept(IQueryShardCollector collector);
    }
}
