/*
 * Renders nullif(check, reference), which in SQL yields null when the two values are equal. The
 * reference value is written as raw text from its ToString, so ReturningNullIfZero gives nullif(x,
 * 0) and turns a zero result into null.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions
{
    internal class NullIf : IQueryFragment
    {
        public NullIf(IQueryFragment nullCheckExpression, object referenceValue)
        {
            var expression = new FragmentCollection();

            expression.Append(nullCheckExpression);
            expression.Append(new StringContent(referenceValue));

            Expression = new GenericExpression("nullif", new BracketedExpression(expression));
        }

        private IQueryFragment Expression { get; }

        public static NullIf ReturningNullIfZero(IQueryFragment nullCheckExpression) => new NullIf(nullCheckExpression, 0);

        public void Accept(IQueryShardCollector collector) => Expression.Accept(collector);
    }
}
