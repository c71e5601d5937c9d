/*
 * Prefixes a condition with having through GenericExpression. Both constructors produce the same
 * shape; the AndConditionList overload only narrows the type, so conditions a and b render as
 * having a and b.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions
{
    internal class Having : IQueryFragment
    {
        private const string HAVING_CLAUSE = "having";

        public Having(IQueryFragment expression)
            => Expression = new GenericExpression(HAVING_CLAUSE, expression);

        public Having(AndConditionList conditionList)
           => Expression = new GenericExpression(HAVING_CLAUSE, conditionList);

        internal IQueryFragment Expression { get; }

        public void Accept(IQueryShardCollector collector)
            => Expression.Accept(collector);
    }
}
