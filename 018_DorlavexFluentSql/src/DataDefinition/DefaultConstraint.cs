/*
 * Column DEFAULT constraint that wraps an expression in parentheses; for example, expression SQL 0
 * renders as DEFAULT (0). The expression is its only child.
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.DataDefinition
{
    public class DefaultConstraint : Constraint
    {
        private readonly SQLExpression _expression;

        public DefaultConstraint(SQLExpression expression)
        {
            _expression = expression;
        }

        public override string SQL => $"DEFAULT ({_expression.SQL})";

        public override IEnumerable<ISQLElement> Children 
        {
            get
            {
                yield return _expression;
            }
        }
    }
}
