/*
 * Combines two operands with AND or OR. It adds parentheses only around nested logical operands
 * that use the other operator. When polarity is negative, it wraps the whole result in NOT ( ...
 * ). The SQL getter first applies UseParentheses to each side and only then applies the polarity
 * wrap, so negation never removes the grouping inside.
 */
using System.Collections.Generic;

namespace Dorlavex.FluentSql.Expression.Operations {
    public class LogicalExpression : Predicate {
        readonly SQLExpression _leftOperand;
        internal readonly LogicalOperator LogicalOperator;
        readonly SQLExpression _rightOperand;

        internal LogicalExpression(SQLExpression leftOperand, LogicalOperator logicalOperator, SQLExpression rightOperand, bool polarity) : base(polarity) {
            _leftOperand = leftOperand;
            LogicalOperator = logicalOperator;
            _rightOperand = rightOperand;
        }

        public override Predicate Not() =>
            new LogicalExpression(_leftOperand, LogicalOperator, _rightOperand, !_polarity);

        public override string SQL {
            get {                
                var leftOperand = UseParentheses(_leftOperand) ? $"({_leftOperand.SQL})" : _leftOperand.SQL;
                var rightOperand = UseParentheses(_rightOperand) ? $"({_rightOperand.SQL})" : _rightOperand.SQL;                
                if(!_polarity)
                    return $"{NotFlag}({leftOperand} {LogicalOperator.SQL} {rightOperand})";
                return $"{leftOperand} {LogicalOperator.SQL} {rightOperand}";
            }
        }

        /// <summary>
        /// Only LogicalExpression operands are considered, and an operand with the same operator as
        /// this node stays flat. For example, a OR b as the left side of AND gives (a OR b) AND c,
        /// while a AND b under AND gives a AND b AND c.
        /// </summary>
        bool UseParentheses(SQLExpression operand) {
            if(!(operand is LogicalExpression right)) return false;
            if(LogicalOperator is AndOperator && right.LogicalOperator is AndOperator) return false;
            if(LogicalOperator is OrOperator && right.LogicalOperator is OrOperator) return false;
            return true;
        }

        public override IEnumerable<ISQLElement> Children {
            get {
                yield return _leftOperand;
                yield return LogicalOperator;
                yield return _rightOperand;
            }
        }
    }
}
