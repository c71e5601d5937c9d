/*
 * Renders a binary arithmetic node as SQL text and adds parentheses around nested arithmetic
 * operands only where they are needed. The SQL getter asks UseParentheses about each side.
 * UseParentheses compares this node's operator with the operand's operator by type, so operator
 * instances never need to be shared.
 */
using System.Collections.Generic;

namespace Dorlavex.FluentSql.Expression.Operations {
    public class ArithmeticExpression : SQLExpression, ISQLElement {
        readonly SQLExpression _leftOperand;
        internal readonly ArithmeticOperator ArithmeticOperator;
        readonly SQLExpression _rightOperand;

        internal ArithmeticExpression(SQLExpression leftOperand, ArithmeticOperator arithmeticOperator, SQLExpression rightOperand) {
            _leftOperand = leftOperand;
            ArithmeticOperator = arithmeticOperator;
            _rightOperand = rightOperand;
        }

        public override string SQL {
            get {
                var leftOperand = UseParentheses(_leftOperand) ? $"({_leftOperand.SQL})" : _leftOperand.SQL;
                var rightOperand = UseParentheses(_rightOperand) ? $"({_rightOperand.SQL})" : _rightOperand.SQL;
                return $"{leftOperand} {ArithmeticOperator.SQL} {rightOperand}";
            }
        }

        /// <summary>
        /// Operands that are not arithmetic are never wrapped, and + nested in + or * nested in *
        /// stays flat; every other pairing is wrapped. For example, (a - b) * c keeps its
        /// parentheses, a + (b + c) renders as a + b + c, and a - (b - c) keeps its parentheses.
        /// </summary>
        bool UseParentheses(SQLExpression operand) {
            if(!(operand is ArithmeticExpression right)) return false;
            if(ArithmeticOperator is AdditionOperator && right.ArithmeticOperator is AdditionOperator) return false;
            if(ArithmeticOperator is MultiplicationOperator && right.ArithmeticOperator is MultiplicationOperator) return false;
            return true;
        }

        public override IEnumerable<ISQLElement> Children {
            get {
                yield return _leftOperand;
                yield return ArithmeticOperator;
                yield return _rightOperand;
            }
        }
    }
}
