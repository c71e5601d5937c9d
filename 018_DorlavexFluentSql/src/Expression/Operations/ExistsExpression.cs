/*
 * Represents an EXISTS test over a subquery. The subquery's SQL is passed through Indent and
 * placed on its own lines between CRLF breaks inside the parentheses, with NOT in front when
 * polarity is negative. Not returns a copy with flipped polarity.
 */
using System.Collections.Generic;

using Dorlavex.FluentSql;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.Expression.Operations {
    public class ExistsExpression : Predicate {
        readonly QueryExpression _subquery;

        internal ExistsExpression(QueryExpression subquery, bool polarity) : base(polarity) {
            _subquery = subquery;
        }

        public override Predicate Not() =>
            new ExistsExpression(_subquery, !_polarity);

        public override string SQL =>
            $"{NotFlag}EXISTS (\r\n{_subquery.SQL.Indent()}\r\n)";

        public override IEnumerable<ISQLElement> Children {
            get {
                yield return _subquery;
            }
        }
    }
}
