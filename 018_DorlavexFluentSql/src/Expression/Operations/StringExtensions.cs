/*
 * Lets a plain string stand for an identifier on the left of a predicate or an assignment. Most
 * methods convert the string to Identifier and delegate to the matching Identifier method. The In
 * and NotIn overloads instead build the IN nodes directly and rely on the implicit conversion from
 * string to SQLExpression.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression.Literal;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.Expression.Operations {
    public static class StringExtensions {
        public static Predicate IsEqualTo(this string value, SQLExpression expression) =>
            ((Identifier)value).IsEqualTo(expression);

        public static Predicate IsNotEqualTo(this string value, SQLExpression expression) =>
            ((Identifier)value).IsNotEqualTo(expression);

        public static Predicate IsGreaterThan(this string value, SQLExpression expression) =>
            ((Identifier)value).IsGreaterThan(expression);

        public static Predicate IsGreaterThanOrEqualTo(this string value, SQLExpression expression) =>
            ((Identifier)value).IsGreaterThanOrEqualTo(expression);

        public static Predicate IsLessThan(this string value, SQLExpression expression) =>
            ((Identifier)value).IsLessThan(expression);

        public static Predicate IsLessThanOrEqualTo(this string value, SQLExpression expression) =>
            ((Identifier)value).IsLessThanOrEqualTo(expression);

        /// <summary>
        /// The pattern becomes a literal through Literal, so it is written as a value, while the
        /// receiver string is treated as an identifier.
        /// </summary>
        public static Predicate Like(this string value, string pattern) =>
            ((Identifier)value).Like(pattern.Literal());

        public static Predicate IsNull(this string value) =>
            ((Identifier)value).IsNull();

        public static Predicate IsNotNull(this string value) =>
            ((Identifier)value).IsNotNull();

        public static Predicate Between(this string value, SQLExpression beginExpression, SQLExpression endExpression) =>
            ((Identifier)value).Between(beginExpression, endExpression);

        public static Predicate NotBetween(this string value, SQLExpression beginExpression, SQLExpression endExpression) =>
            ((Identifier)value).NotBetween(beginExpression, endExpression);

        /// <summary>
        /// Accepts a subquery that may have failed to build. A failed result passes its Error
        /// through unchanged, and only a success is wrapped in an InSubqueryExpression.
        /// </summary>
        public static IResult<Predicate, Error> In<T>(this string expression, IResult<T, Error> subquery) where T : QueryExpression =>
            subquery.Map(s => new InSubqueryExpression(expression, s, Predicate.IS));

        public static IResult<Predicate, Error> NotIn<T>(this string expression, IResult<T, Error> subquery) where T : QueryExpression =>
            subquery.Map(s => new InSubqueryExpression(expression, s, Predicate.IS_NOT));

        public static Predicate In(this string expression, params SQLExpression[] expressions) =>
            new InExpressionListExpression(expression, expressions, Predicate.IS);

        public static Predicate NotIn(this string expression, params SQLExpression[] expressions) =>
            new InExpressionListExpression(expression, expressions, Predicate.IS_NOT);

        /// <summary>
        /// Unlike IsEqualTo, which yields a comparison Predicate, this method yields an
        /// AssignmentExpression.
        /// </summary>
        public static AssignmentExpression EqualTo(this string value, SQLExpression expression) =>
            ((Identifier)value).EqualTo(expression);
    }
}
