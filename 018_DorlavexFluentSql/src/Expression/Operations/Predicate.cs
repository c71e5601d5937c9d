/*
 * Serves as the base for all conditions. Each predicate carries a fixed polarity, renders NOT
 * through NotFlag, and combines with other predicates into LogicalExpression nodes. The collection
 * extensions fold a sequence into one predicate, and the result extension turns a success or an
 * error into text.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Dorlavex.FluentSql.Expression.Operations {
    public abstract class Predicate : SQLExpression {
        internal const bool IS = true;
        internal const bool IS_NOT = false;
        public abstract Predicate Not();
        /// <summary>
        /// True means the condition as written and false means its negation. Being readonly, the
        /// flag is set only by the constructor, so negation always produces a new node through Not.
        /// </summary>
        protected readonly bool _polarity = true;

        protected Predicate(bool polarity) {
            _polarity = polarity;
        }

        protected string NotFlag {
            get {
                if(!_polarity) return "NOT ";
                return "";
            }
        }

        public Predicate And(Predicate rightOperand) =>
            new LogicalExpression(this, LogicalOperator.And, rightOperand, IS);

        /// <summary>
        /// Negates the combination as a whole, so a.NotAnd(b) renders as NOT (a AND b), not as (NOT
        /// a) AND b.
        /// </summary>
        public Predicate NotAnd(Predicate rightOperand) =>
            new LogicalExpression(this, LogicalOperator.And, rightOperand, IS_NOT);

        public Predicate Or(Predicate rightOperand) =>
            new LogicalExpression(this, LogicalOperator.Or, rightOperand, IS);

        public Predicate NotOr(Predicate rightOperand) =>
            new LogicalExpression(this, LogicalOperator.Or, rightOperand, IS_NOT);
    }

    public static class PredicateResultExtensions {
        /// <summary>
        /// A success whose SQL is null yields an empty string, and a failure yields an SQL comment
        /// line such as -- SQL Error: followed by the error message.
        /// </summary>
        public static string ToSQLOrError(this IResult<Predicate, Error> result) =>
            result.IsSuccess ? result.Value.SQL ?? "" : $"-- SQL Error: {result.Error.Message}";
    }

    public static class PredicateCollectionExtensions {
        /// <summary>
        /// An empty sequence gives None. Otherwise the fold starts from the first item and goes
        /// left, so [p1, p2, p3] becomes (p1 AND p2) AND p3, which renders flat as p1 AND p2 AND
        /// p3; OrMany does the same with OR.
        /// </summary>
        public static Maybe<Predicate> AndMany(this IEnumerable<Predicate> predicates) =>
            !predicates.Any() ? Maybe<Predicate>.None : predicates.Skip(1)
                .Aggregate(predicates.First(), (agg, p) => agg.And(p));

        public static Maybe<Predicate> OrMany(this IEnumerable<Predicate> predicates) =>
            !predicates.Any() ? Maybe<Predicate>.None : predicates.Skip(1)
                .Aggregate(predicates.First(), (agg, p) => agg.Or(p));
    }
}
