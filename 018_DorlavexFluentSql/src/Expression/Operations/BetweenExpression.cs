/*
 * Represents a BETWEEN range test. Its polarity decides whether it renders as BETWEEN or NOT
 * BETWEEN.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Functional;

namespace Dorlavex.FluentSql.Expression.Operations {
    public class BetweenExpression : Predicate {
        readonly SQLExpression _expression;
        readonly SQLExpression _beginExpression;
        readonly SQLExpression _endExpression;

        internal BetweenExpression(SQLExpression expression, SQLExpression beginExpression, SQLExpression endExpression, bool polarity) : base(polarity) {
            _expression = expression;
            _beginExpression = beginExpression;
            _endExpression = endExpression;
        }
        
        /// <summary>
        /// Returns a new node with flipped polarity and leaves this one unchanged, so calling Not
        /// twice gives an equivalent positive predicate.
        /// </summary>
        public override Predicate Not() =>
            new BetweenExpression(_expression, _beginExpression, _endExpression, !_polarity);

        /// <summary>
        /// NotFlag carries its own trailing space, so a negated node renders as x NOT BETWEEN 1 AND
        /// 10 and a positive one as x BETWEEN 1 AND 10.
        /// </summary>
        public override string SQL =>
            $"{_expression.SQL} {NotFlag}BETWEEN {_beginExpression.SQL} AND {_endExpression.SQL}";

        public override IEnumerable<ISQLElement> Children {
            get {
                yield return _expression;
                yield return _beginExpression;
                yield return _endExpression;
            }
        }
    }
}
