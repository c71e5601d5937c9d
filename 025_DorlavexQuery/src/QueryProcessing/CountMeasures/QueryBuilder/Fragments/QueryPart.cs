/*
 * Raw SQL text that the collector pads with one space on each side, which keeps keywords such as
 * from and on apart from their neighbours.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments
{
    internal class QueryPart : IQueryFragment
    {
        public QueryPart(string content)
        {
            Content = new StringContent(content);
        }

        internal StringContent Content { get; }

        public static QueryPart ForString(string content) => new QueryPart(content);

        public void Accept(IQueryShardCollector collector)
        {
            collector.Visit(this);
        }
    }
}
