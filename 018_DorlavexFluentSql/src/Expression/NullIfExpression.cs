/*
 * Renders NULLIF over two expressions, the value first and the one it is tested against second:
 * [a] and [b] give "NULLIF([a], [b])". Children keeps the same order.
 */
using System.Collections.Generic;

namespace Dorlavex.FluentSql.Expression
{
    public class NullIfExpression : SQLExpression
    {
        private readonly SQLExpression _expression;
        private readonly SQLExpression _testExpression;

        internal NullIfExpression(SQLExpression expression, SQLExpression testExpression)
        {
            _expression = expression;
            _testExpression = testExpression;
        }

        public override string SQL => "NULLIF(" + _expression.SQL + ", " + _testExpression.SQL + ")";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _expression;
                yield return _testExpression;
            }
        }
    }
}
