/*
 * Renders DIFFERENCE over two expressions, the first held by the StringFunction base and the
 * second in _compareExpression. Both are yielded as children in the order they appear in the SQL.
 */
namespace Dorlavex.FluentSql.Function
{
    using System.Collections.Generic;
    using Dorlavex.FluentSql.Expression;

    public class DifferenceFunction : StringFunction
    {
        private readonly SQLExpression _compareExpression;

        internal DifferenceFunction(SQLExpression expression, SQLExpression compareExpression)
            : base(expression)
        {
            _compareExpression = compareExpression;
        }

        public override string SQL => $"DIFFERENCE({_stringExpression.SQL}, {_compareExpression.SQL})";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _stringExpression;
                yield return _compareExpression;
            }
        }
    }
}
