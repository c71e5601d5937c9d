/*
 * Renders a COALESCE call over a list of expressions. The list is copied once at construction and
 * keeps the same order in both the SQL and Children.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Expression
{
    public class CoalesceExpression : SQLExpression
    {
        private readonly List<SQLExpression> _expressions;

        public CoalesceExpression(IEnumerable<SQLExpression> expressions)
        {
            _expressions = expressions.ToList();
        }

        public override string SQL
        {
            get
            {
                // Arguments are comma-separated in order: [a] and [b] give "COALESCE([a], [b])",
                // and an empty list gives "COALESCE()".
                string expressions = string.Join(", ", _expressions.Select(expr => expr.SQL));
                return "COALESCE(" + expressions + ")";
            }
        }

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                foreach (var expression in _expressions)
                {
                    yield return expression;
                }
            }
        }
    }
}
