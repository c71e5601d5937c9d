/*
 * Builds CONCAT_WS SQL from a separator and one or more value expressions. The separator is passed
 * to the StringFunction base and read back as _stringExpression, then written first, followed by
 * the comma-joined SQL of each value expression. Children are yielded in that same
 * separator-then-values order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Function
{
    public class ConcatWSFunction : StringFunction
    {
        private readonly Expression.SQLExpression[] _expressions;

        internal ConcatWSFunction(Expression.SQLExpression separatorExpression, params Expression.SQLExpression[] expressions)
            :base(separatorExpression)
        {
            // At least one value besides the separator is required, and an empty list throws
            // before any field is set.
            if(!expressions.Any())
            {
                throw new ArgumentException("CONCAT_WS expression list cannot be empty.");
            }

            _expressions = expressions.ToArray();
        }

        public override string SQL
        {
            get
            {
                var expressionsString = string.Join(", ", _expressions.Select(x => x.SQL));
                return $"CONCAT_WS({_stringExpression.SQL}, {expressionsString})";
            }
        }

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                // The separator comes first among the children, matching its position in the
                // rendered SQL.
                yield return _stringExpression;

                foreach (var child in _expressions)
                {
                    yield return child;
                }
            }
        }
    }
}
