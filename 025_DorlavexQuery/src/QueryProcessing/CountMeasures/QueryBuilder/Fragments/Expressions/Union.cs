/*
 * Puts UNION ALL, written in upper case, in front of the following query fragment;
 * StructuredSelect emits it last, after having.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions
{
    internal class Union : IQueryFragment
    {
        private const string UNION_CLAUSE = "UNION ALL";

        public Union(IQueryFragment expression)
            => Expression = new GenericExpression(UNION_CLAUSE, expression);

        internal IQueryFragment Expression { get; }

        public void Accept(IQueryShardCollector collector)
            => Expression.Accept(collector);
    }
}
