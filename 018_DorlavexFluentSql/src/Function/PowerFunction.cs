/*
 * Builds a SQL POWER call from a base expression and an exponent expression. Both are rendered in
 * that order and exposed in the same order through Children.
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class PowerFunction : MathematicalFunction
    {
        private readonly SQLExpression _power;

        internal PowerFunction(SQLExpression expression, SQLExpression power) : base(expression)
        {
            _power = power;
        }

        /// <summary>
        /// An expression rendering 2 with a power rendering 3 gives POWER(2, 3).
        /// </summary>
        public override string SQL => $"{FunctionName}({_expression.SQL}, {_power.SQL})";
        protected override string FunctionName => "POWER";
        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _expression;
                yield return _power;
            }
        }
    }
}
