/*
 * Represents a null test on one expression. NotFlag sits between IS and NULL, so a negated node
 * renders as x IS NOT NULL instead of carrying a NOT prefix. Not returns a copy with flipped
 * polarity.
 */
using System.Collections.Generic;

namespace Dorlavex.FluentSql.Expression.Operations {
    public class IsNullExpression : Predicate {
        readonly SQLExpression _expression;

        internal IsNullExpression(SQLExpression expression, bool polarity) : base(polarity) {
            _expression = expression;
        }
        
        public override Predicate Not() =>
            new IsNullExpression(_expression, !_polarity);

        public override string SQL =>
            $"{_expression.SQL} IS {NotFlag}NULL";

        public override IEnumerable<ISQLElement> Children {
            get {
                yield return _expression;
            }
        }
    }
}
