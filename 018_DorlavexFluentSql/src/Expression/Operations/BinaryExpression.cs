/*
 * Represents a comparison between two expressions, made of a ComparisonOperator token and a
 * polarity flag. Not toggles the flag on a fresh copy.
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.Expression.Operations {
    public class BinaryExpression : Predicate {
        readonly SQLExpression _leftOperand;
        internal readonly ComparisonOperator BinaryOperator;
        readonly SQLExpression _rightOperand;

        /// <summary>
        /// Comparisons built without an explicit polarity are positive.
        /// </summary>
        internal BinaryExpression(SQLExpression leftOperand, ComparisonOperator binaryOperator, SQLExpression rightOperand)
            : this(leftOperand, binaryOperator, rightOperand, true) { }

        internal BinaryExpression(SQLExpression leftOperand, ComparisonOperator binaryOperator, SQLExpression rightOperand, bool polarity) : base(polarity) {
            _leftOperand = leftOperand;
            BinaryOperator = binaryOperator;
            _rightOperand = rightOperand;
        }

        public override Predicate Not() =>
            new BinaryExpression(_leftOperand, BinaryOperator, _rightOperand, !_polarity);

        public override string SQL {
            get {
                // A negated comparison is wrapped whole, giving NOT (a = b) instead of a NOT
                // placed beside the operator; the positive form is the bare a = b.
                if(!_polarity)
                    return $"{NotFlag}({_leftOperand.SQL} {BinaryOperator.SQL} {_rightOperand.SQL})";
                return $"{_leftOperand.SQL} {BinaryOperator.SQL} {_rightOperand.SQL}";
            }
        }        

        public override IEnumerable<ISQLElement> Children {
            get {
                yield return _leftOperand;
                yield return BinaryOperator;
                yield return _rightOperand;
            }
        }
    }
}
