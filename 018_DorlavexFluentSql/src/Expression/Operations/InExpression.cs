/*
 * Builds IN predicates in two shapes. One tests against a subquery, whose SQL is indented on its
 * own CRLF-separated lines inside the parentheses; the other tests against a fixed list of
 * expressions joined on one line. Both turn IN into NOT IN through NotFlag, and both answer Not
 * with a flipped copy that shares the same operands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.Expression.Operations {
    public class InSubqueryExpression : Predicate {
        readonly SQLExpression _expression;
        readonly QueryExpression _subquery;

        internal InSubqueryExpression(SQLExpression expression, QueryExpression subquery, bool polarity) : base(polarity) {
            _expression = expression;
            _subquery = subquery;
        }

        public override Predicate Not() =>
            new InSubqueryExpression(_expression, _subquery, !_polarity);

        public override string SQL =>
            $"{_expression} {NotFlag}IN (\r\n{_subquery.SQL.Indent()}\r\n)";

        public override IEnumerable<ISQLElement> Children {
            get {
                yield return _expression;
                yield return _subquery;
            }
        }
    }

    public class InExpressionListExpression : Predicate {
        readonly SQLExpression _expression;
        readonly List<SQLExpression> _expressions;

        internal InExpressionListExpression(SQLExpression expression, IEnumerable<SQLExpression> expressions, bool polarity) : base(polarity) {
            _expression = expression;
            // The sequence is copied once here, so later changes to the caller's collection do not
            // reach this node, and Not can share the copy.
            _expressions = expressions.ToList();
        }

        public override Predicate Not() =>
            new InExpressionListExpression(_expression, _expressions, !_polarity);

        /// <summary>
        /// The SQL of each list item is joined with ", ", so the values 1, 2, 3 give IN (1, 2, 3);
        /// an empty list renders as IN ().
        /// </summary>
        public override string SQL =>
            $"{_expression} {NotFlag}IN ({string.Join(", ", _expressions.Select(e => e.SQL) )})";

        public override IEnumerable<ISQLElement> Children {
            get {
                yield return _expression;
                foreach (var e in _expressions) {
                    yield return e;
                }
            }
        }
    }
}
