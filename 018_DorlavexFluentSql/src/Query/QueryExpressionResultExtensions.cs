using System;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Expression.Operations;

namespace Dorlavex.FluentSql.Query
{
    /// <summary>
    /// Provides extension methods for working with query expression results.
    /// </summary>
    public static class QueryExpressionResultExtensions
    {
        /// <summary>
        /// Appends a set <see cref="UNION"/> operation between two subexpressions.
        /// </summary>
        /// <param name="result">A <see cref="IResult{QueryExpression, Error}"/> instance for the current query expression.</param>
        /// <param name="queryExpression">A <see cref="IResult{QueryExpression, Error}"/> instance for the following query expression.</param>
        /// <returns>A chainable <see cref="IResult{QueryExpression, Error}"/> instance.</returns>
        public static IResult<QueryExpression, Error> Union<TLeft, TRight>(this IResult<TLeft, Error> result, IResult<TRight, Error> queryExpression) where TLeft : QueryExpression where TRight : QueryExpression
        {
            // Bind short-circuits: if the left result is already a failure, its error is passed
            // through and the right-hand query expression is never examined.
            return result.Bind(r => r.Union(queryExpression));
        }

        /// <summary>
        /// Appends a set <see cref="UNION ALL"/> operation between two subexpressions.
        /// </summary>
        /// <param name="result">A <see cref="IResult{QueryExpression, Error}"/> instance for the current query expression.</param>
        /// <param name="queryExpression">A <see cref="IResult{QueryExpression, Error}"/> instance for the following query expression.</param>
        /// <returns>A chainable <see cref="IResult{QueryExpression, Error}"/> instance.</returns>
        public static IResult<QueryExpression, Error> UnionAll<TLeft, TRight>(this IResult<TLeft, Error> result, IResult<TRight, Error> queryExpression) where TLeft : QueryExpression where TRight : QueryExpression
        {
            // As with Union, a failed left result is returned unchanged, so the first error in a
            // chain is the one reported.
            return result.Bind(r => r.UnionAll(queryExpression));
        }

        /// <summary>
        /// Appends a set <see cref="EXCEPT"/> operation between two subexpressions.
        /// </summary>
        /// <param name="result">A <see cref="IResult{QueryExpression, Error}"/> instance for the current query expression.</param>
        /// <param name="queryExpression">A <see cref="IResult{QueryExpression, Error}"/> instance for the following query expression.</param>
        /// <returns>A chainable <see cref="IResult{QueryExpression, Error}"/> instance.</returns>
        public static IResult<QueryExpression, Error> Except<TLeft, TRight>(this IResult<TLeft, Error> result, IResult<TRight, Error> queryExpression) where TLeft : QueryExpression where TRight : QueryExpression
        {
            // The left result's error takes precedence; only a successful left operand is combined
            // with the right-hand expression.
            return result.Bind(r => r.Except(queryExpression));
        }

        /// <summary>
        /// Appends a set <see cref="INTERSECT"/> operation between two subexpressions.
        /// </summary>
        /// <param name="result">A <see cref="IResult{QueryExpression, Error}"/> instance for the current query expression.</param>
        /// <param name="queryExpression">A <see cref="IResult{QueryExpression, Error}"/> instance for the following query expression.</param>
        /// <returns>A chainable <see cref="IResult{QueryExpression, Error}"/> instance.</returns>
        public static IResult<QueryExpression, Error> Intersect<TLeft, TRight>(this IResult<TLeft, Error> result, IResult<TRight, Error> queryExpression) where TLeft : QueryExpression where TRight : QueryExpression
        {
            // Bind is used instead of Map because the combination itself returns a result that may
            // carry its own error.
            return result.Bind(r => r.Intersect(queryExpression));
        }

        /// <summary>
        /// Applies an <see cref="EXISTS"/> condition against a complete query expression.
        /// </summary>
        /// <param name="result">A <see cref="IResult{QueryExpression, Error}"/> instance for the current query expression.</param>
        /// <returns>A chainable <see cref="IResult{Predicate, Error}"/> instance.</returns>
        public static IResult<Predicate, Error> Exists<T>(this IResult<T, Error> result) where T : QueryExpression
        {
            // Map is enough here because building an EXISTS predicate from a successful query
            // expression cannot fail; an earlier error flows through unchanged.
            return result.Map(r => r.Exists());
        }

        /// <summary>
        /// Applies a <see cref="NOT EXISTS"/> condition against a complete query expression.
        /// </summary>
        /// <param name="result">A <see cref="IResult{QueryExpression, Error}"/> instance for the current query expression.</param>
        /// <returns>A chainable <see cref="IResult{Predicate, Error}"/> instance.</returns>
        public static IResult<Predicate, Error> NotExists<T>(this IResult<T, Error> result) where T : QueryExpression
        {
            // A failed query expression yields a failed predicate with the same error instead of a
            // NOT EXISTS test.
            return result.Map(r => r.NotExists());
        }

        /// <summary>
        /// Converts the query expression into a SQL string, or an SQL error inside a comment.
        /// </summary>
        /// <param name="result">A <see cref="IResult{T, Error}"/> instance for the current query expression.</param>
        /// <returns>A string containing the SQL command.</returns>
        public static string ToSQLOrError<T>(this IResult<T, Error> result) where T : QueryExpression
        {
            // On failure, the error is rendered as a SQL line comment, so the output can still be
            // run or logged as text without a thrown exception.
            if (!result.IsSuccess)
                return $"-- SQL Error: {result.Error.Message}";

            // On success, rendering is delegated to the query expression itself, which may still
            // report its own error as a comment.
            return result.Value.ToSQLOrError();
        }
    }
}
