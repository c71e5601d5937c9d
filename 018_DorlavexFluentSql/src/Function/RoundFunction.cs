/*
 * Builds a SQL ROUND call from an expression, a length and an optional truncate flag. The flag is
 * held as a Maybe, so the argument list and Children include it only when the three-argument
 * constructor was used, whatever the bool's value.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Expression.Literal;

namespace Dorlavex.FluentSql.Function
{
    public class RoundFunction : MathematicalFunction
    {
        private readonly SQLExpression _length;
        /// <summary>
        /// Starts as None, so the two-argument constructor leaves ROUND with two arguments.
        /// </summary>
        private readonly Maybe<BooleanExpression> _truncate = Maybe<BooleanExpression>.None;

        internal RoundFunction(SQLExpression expression, SQLExpression length) : base(expression)
        {
            _length = length;
        }

        internal RoundFunction(SQLExpression expression, SQLExpression length, bool truncate) : base(expression)
        {
            _length = length;
            // The bool is cast to a BooleanExpression and wrapped in a Maybe, so even false sets a
            // value and adds a third argument.
            _truncate = (BooleanExpression) truncate;
        }

        public override string SQL
        {
            get
            {
                // Choose drops the None entries and keeps the strings: x and 2 with no flag give
                // ROUND(x, 2).
                var arguments = new List<Maybe<string>>
                {
                    _expression.SQL,
                    _length.SQL,
                    _truncate.Map(t => t.SQL)
                }.Choose();
                return $"{FunctionName}({string.Join(", ", arguments)})";
            }
        }

        protected override string FunctionName => "ROUND";
        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _expression;
                yield return _length;
                // Yields the truncate flag only when one was given; Children never holds a null
                // entry.
                if (_truncate.HasValue)
                    yield return _truncate.GetValueOrDefault(default(BooleanExpression));
            }
        }
    }
}
