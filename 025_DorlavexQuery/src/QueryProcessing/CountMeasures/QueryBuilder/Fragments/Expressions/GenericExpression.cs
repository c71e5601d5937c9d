/*
 * A keyword followed directly by a fragment. The name goes through QueryPart, so it is padded by
 * one space on each side, and the expression follows with no separator, e.g. " sum (x)".
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions
{
    internal class GenericExpression : IQueryFragment
    {
        public GenericExpression(string expressionName, IQueryFragment expression)
        {
            ExpressionName = new QueryPart(expressionName);
            Expression = expression;
        }
        internal IQueryFragment Expression { get; }
        internal IQueryFragment ExpressionName { get; }
        public void Accept(IQueryShardCollector collector) => collector.Visit(this);
    }
}
