/*
 * Prefixes a fragment with group by through GenericExpression, giving " group by " followed by the
 * columns.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions
{
    internal class GroupBy : IQueryFragment
    {
        public GroupBy(IQueryFragment expression) => Expression = new GenericExpression("group by", expression);

        internal IQueryFragment Expression { get; }

        public void Accept(IQueryShardCollector collector) => Expression.Accept(collector);
    }
}
