/*
 * Renders PATINDEX with the searched expression first and a pattern given as a C# string. The
 * constructor turns the pattern into a literal expression once, so it also appears as the second
 * child.
 */
namespace Dorlavex.FluentSql.Function
{
    using System.Collections.Generic;
    using Dorlavex.FluentSql.Expression;
    using Dorlavex.FluentSql.Expression.Literal;

    public class PatIndexFunction : StringFunction
    {
        private readonly SQLExpression _pattern;

        internal PatIndexFunction(SQLExpression expression, string pattern)
            : base(expression)
        {
            _pattern = pattern.Literal();
        }

        public override string SQL => $"PATINDEX({_stringExpression.SQL}, {_pattern.SQL})";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _stringExpression;
                yield return _pattern;
            }
        }
    }
}
