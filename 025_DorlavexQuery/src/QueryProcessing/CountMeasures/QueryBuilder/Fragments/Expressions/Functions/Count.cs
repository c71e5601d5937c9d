/*
 * Renders count around a bracketed fragment, e.g. count (x). Wrapping a Distinct gives count (
 * distinct x).
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions
{
    internal class Count : IQueryFragment
    {
        internal Count(IQueryFragment expression)
        {
            Expression = new GenericExpression("count", new BracketedExpression(expression));
        }

        private IQueryFragment Expression { get; set; }
        public void Accept(IQueryShardCollector collector) => Expression.Accept(collector);
    }
}
