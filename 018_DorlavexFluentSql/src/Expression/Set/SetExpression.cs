/*
 * Combines two queries with a set operator. Each operand supplies its own wrapping through
 * SubQueryPrefix and SubQuerySuffix, and this node supplies parentheses for itself.
 */
using System.Collections.Generic;

using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.Expression.Set {
    public class SetExpression : QueryExpression {
        readonly QueryExpression _leftOperand;
        readonly SetOperator _setOperator;
        readonly QueryExpression _rightOperand;

        internal SetExpression(QueryExpression leftOperand, SetOperator setOperator, QueryExpression rightOperand) {
            _leftOperand = leftOperand;
            _setOperator = setOperator;
            _rightOperand = rightOperand;
        }

        /// <summary>
        /// When this node is itself an operand of another SetExpression, these parentheses wrap it.
        /// With A UNION B on the left of EXCEPT, the left side reads (A, then a CRLF, UNION,
        /// another CRLF and B), all before the EXCEPT line.
        /// </summary>
        public override string SubQueryPrefix => "(";

        public override string SubQuerySuffix => ")";

        /// <summary>
        /// The parts go on separate CRLF lines. Both operands are wrapped, so a set operation
        /// on either side is parenthesized.
        /// </summary>
        public override string SQL =>
            _leftOperand.SubQueryPrefix + _leftOperand.SQL + _leftOperand.SubQuerySuffix + "\r\n" +
            _setOperator.SQL + "\r\n" +
            _rightOperand.SubQueryPrefix + _rightOperand.SQL + _rightOperand.SubQuerySuffix;

        public override IEnumerable<ISQLElement> Children {
            get {
                yield return _leftOperand;
                yield return _setOperator;
                yield return _rightOperand;
            }
        }
    }
}
