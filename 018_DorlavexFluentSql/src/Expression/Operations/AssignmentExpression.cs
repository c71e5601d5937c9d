/*
 * Renders an assignment as the left operand, the operator token and the right operand, separated
 * by single spaces. Neither side is parenthesized, so x += y + 1 comes out as written. Children
 * yields the same three parts in rendering order.
 */
using System.Collections.Generic;

namespace Dorlavex.FluentSql.Expression.Operations {
    public class AssignmentExpression : SQLExpression, ISQLElement {
        readonly SQLExpression _leftOperand;
        readonly AssignmentOperator _assignmentOperator;
        readonly SQLExpression _rightOperand;

        internal AssignmentExpression(SQLExpression leftOperand, AssignmentOperator assignmentOperator, SQLExpression rightOperand) {
            _leftOperand = leftOperand;
            _assignmentOperator = assignmentOperator;
            _rightOperand = rightOperand;
        }

        public override string SQL =>
            $"{_leftOperand.SQL} {_assignmentOperator.SQL} {_rightOperand.SQL}";

        public override IEnumerable<ISQLElement> Children {
            get {
                yield return _leftOperand;
                yield return _assignmentOperator;
                yield return _rightOperand;
            }
        }
    }
}
