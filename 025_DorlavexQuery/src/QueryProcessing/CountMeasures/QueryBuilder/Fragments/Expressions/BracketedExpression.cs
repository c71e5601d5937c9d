/*
 * Wraps one fragment in parentheses; the collector writes ( and ) with no padding around the inner
 * text.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions
{
    internal class BracketedExpression : IQueryFragment
    {
        internal BracketedExpression(IQueryFragment expression) => Expression = expression;

        internal IQueryFragment Expression { get; }

        public void Accept(IQueryShardCollector collector) => collector.Visit(this);
    }
}
