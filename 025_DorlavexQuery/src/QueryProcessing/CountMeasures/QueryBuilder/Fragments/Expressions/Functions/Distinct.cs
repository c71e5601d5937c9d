/*
 * Prefixes a fragment with the distinct keyword and adds no brackets, so it can sit inside Count
 * or a select list.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions
{
    internal class Distinct : IQueryFragment
    {
        internal Distinct(IQueryFragment expression)
        {
            Expression = new GenericExpression("distinct", expression);
        }

        private IQueryFragment Expression { get; set; }
        public void Accept(IQueryShardCollector collector) => Expression.Accept(collector);
    }
}
