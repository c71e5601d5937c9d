/*
 * Renders REPLICATE from a string expression and a repeat-count expression, keeping the count as
 * an SQL expression. It yields both as children in the order they appear in the call.
 */
namespace Dorlavex.FluentSql.Function
{
    using System.Collections.Generic;
    using Dorlavex.FluentSql.Expression;

    public class ReplicateFunction : StringFunction
    {
        private readonly SQLExpression _repeats;

        internal ReplicateFunction(SQLExpression expression, SQLExpression repeats)
            : base(expression)
        {
            _repeats = repeats;
        }

        public override string SQL => $"REPLICATE({_stringExpression.SQL}, {_repeats.SQL})";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _stringExpression;
                yield return _repeats;
            }
        }
    }
}
