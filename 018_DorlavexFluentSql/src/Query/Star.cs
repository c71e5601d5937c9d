/*
 * A leaf expression that renders a bare "*". The private constructor makes Value the only
 * instance.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Query
{
    public class Star : Dorlavex.FluentSql.Expression.SQLExpression
    {
        public static Star Value { get; } = new Star();

        private Star()
        {
        }

        public override string SQL => "*";

        public override IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
    }
}
