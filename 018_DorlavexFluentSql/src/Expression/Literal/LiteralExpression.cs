/*
 * Base for constant values: a literal has no nested SQL elements, so Children is always empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Expression.Literal
{
    public abstract class LiteralExpression : SQLExpression
    {
        protected LiteralExpression() { }

        public override IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
    }
}
