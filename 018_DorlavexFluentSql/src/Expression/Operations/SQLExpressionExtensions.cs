/*
 * Adds predicate builders to any SQLExpression. Each positive form is paired with a negated form
 * that passes IS_NOT as its polarity.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.Expression.Operations {
    public static class SQLExpressionExtensions {
        public static Predicate Between(this SQLExpression expression, SQLExpression beginExpression, SQLExpression endExpression) =>
            new BetweenExpression(expression, beginExpression, endExpression, Predicate.IS);

        public static Predicate NotBetween(this SQLExpression expression, SQLExpression beginExpression, SQLExpression endExpression) =>
            new BetweenExpression(expression, beginExpression, endExpression, Predicate.IS_NOT);

        /// <summary>
        /// The subquery overloads build an InSubqueryExpression, while the params overloads below
        /// build the list form instead.
        /// </summary>
        public static Predicate In(this SQLExpression expression, QueryExpression subquery) =>
            new InSubqueryExpression(expression, subquery, Predicate.IS);

        public static Predicate NotIn(this SQLExpression expression, QueryExpression subquery) =>
            new InSubqueryExpression(expression, subquery, Predicate.IS_NOT);

        /// <summary>
        /// The params array may be empty, in which case the predicate renders as IN () with nothing
        /// between the parentheses.
        /// </summary>
        public static Predicate In(this SQLExpression expression, params SQLExpression[] expressions) =>
            new InExpressionListExpression (expression, expressions, Predicate.IS);

        public static Predicate NotIn(this SQLExpression expression, params SQLExpression[] expressions) =>
            new InExpressionListExpression(expression, expressions, Predicate.IS_NOT);
    }
}
