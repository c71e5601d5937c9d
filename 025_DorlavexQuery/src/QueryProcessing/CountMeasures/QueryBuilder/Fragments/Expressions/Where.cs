/*
 * Prefixes a condition with where through GenericExpression. The AndConditionList overload builds
 * the same shape, so a list of two conditions renders as where a and b, with padded keywords.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions
{
    internal class Where : IQueryFragment
    {
        private const string WHERE_CLAUSE = "where";

        public Where(IQueryFragment expression)
            => Expression = new GenericExpression(WHERE_CLAUSE, expression);

        public Where(AndConditionList conditionList)
           => Expression = new GenericExpression(WHERE_CLAUSE, conditionList);

        internal IQueryFragment Expression { get; }

        public void Accept(IQueryShardCollector collector)
            => Expression.Accept(collector);
    }
}
