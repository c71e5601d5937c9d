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

        public override string SubQueryPrefix => "(";

        public override string SubQuerySuffix => ")";

        /// <summary>
        /// The parts go on separate CRLF lines. Only the right operand is wrapped, so (a UNION b)
        /// EXCEPT c renders flat, while a set operation on the right is parenthesized.
        /// </summary>
        public override string SQL =>
            _leftOperand.SQL + "\r\n" +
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
