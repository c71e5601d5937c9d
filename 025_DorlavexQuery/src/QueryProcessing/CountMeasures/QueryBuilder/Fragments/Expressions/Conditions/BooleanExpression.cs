/*
 * Base for binary conditions. The collector writes the left side, then the evaluator padded by
 * spaces, then the right side, so Equals(a, b) renders as a = b.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions
{
    internal class BooleanExpression : IQueryFragment
    {
        internal BooleanExpression(string evaluator, IQueryFragment lhs, IQueryFragment rhs)
        {
            Evaluator = evaluator;
            LHS = lhs;
            RHS = rhs;
        }

        internal string Evaluator { get; }
        internal IQueryFragment LHS { get; }
        internal IQueryFragment RHS { get; }

        public void Accept(IQueryShardCollector collector) => collector.Visit(this);
    }
}
