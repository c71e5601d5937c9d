/*
 * Template for one-argument math functions. Subclasses supply only FunctionName, and SQL wraps the
 * argument, so a FunctionName of ABS over x renders ABS(x).
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public abstract class MathematicalFunction : ScalarFunction
    {
        protected readonly SQLExpression _expression;
        protected abstract string FunctionName { get; }

        internal MathematicalFunction(SQLExpression expression)
        {
            _expression = expression;
        }

        public override string SQL => $"{FunctionName}({_expression.SQL})";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                // The single argument is the only child.
                yield return _expression;
            }
        }
    }
}
