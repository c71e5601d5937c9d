/*
 * Prefixes a fragment with order by through GenericExpression, giving " order by " then the
 * expression.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions
{
    internal class OrderBy : IQueryFragment
    {
        public OrderBy(IQueryFragment expression) => Expression = new GenericExpression("order by", expression);

        internal IQueryFragment Expression { get; }

        public void Accept(IQueryShardCollector collector) => Expression.Accept(collector);
    }
}
