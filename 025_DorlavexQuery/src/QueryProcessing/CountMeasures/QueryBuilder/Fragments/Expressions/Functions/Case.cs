/*
 * Shorthand for a single-branch CASE with no operand. It fills only the when, then and optional
 * else parts of a StructuredCase, and a null else leaves the else clause out entirely.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions
{
    internal class Case : IQueryFragment
    {
        public Case(IQueryFragment whenExpression, IQueryFragment thenExpression, IQueryFragment elseExpression = null)
        {
            Expression = new StructuredCase().WithWhenExpression(whenExpression).WithThenExpression(thenExpression).WithElseExpression(elseExpression);
        }

        private IQueryFragment Expression { get; set; }
        public void Accept(IQueryShardCollector collector) => Expression.Accept(collector);
    }
}
