/*
 * Renders isnull(check, default) by putting both fragments into one collection inside brackets
 * behind the keyword. Both constructors share GetExpression and differ only in how the default
 * arrives.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions
{
    internal class IsNull : IQueryFragment
    {
        private const string IsNullKeyword = "isnull";

        /// <summary>
        /// The object default is rendered as raw text from its ToString, with no quoting, so 0
        /// becomes 0. A null default is not accepted, because ToString is called on it.
        /// </summary>
        public IsNull(IQueryFragment nullCheckExpression, object defaultValue)
        {
            Expression = GetExpression(nullCheckExpression, new StringContent(defaultValue));
        }

        public IsNull(IQueryFragment nullCheckExpression, IQueryFragment defaultExpression)
        {
            Expression = GetExpression(nullCheckExpression, defaultExpression);
        }

        private IQueryFragment Expression { get; }

        public static IsNull ReturningDefaultZero(IQueryFragment nullCheckExpression) => new IsNull(nullCheckExpression, 0);

        public void Accept(IQueryShardCollector collector) => Expression.Accept(collector);

        private IQueryFragment GetExpression(IQueryFragment nullCheckExpression, IQueryFragment defaultExpression)
        {
            var expression = new FragmentCollection();

            expression.Append(nullCheckExpression);
            expression.Append(defaultExpression);

            return new GenericExpression(IsNullKeyword, new BracketedExpression(expression));
        }
    }
}
