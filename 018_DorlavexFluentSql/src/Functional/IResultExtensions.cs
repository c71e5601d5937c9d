/*
 * Adds extension methods for chaining IResult<T, E> values. Bind and Map stop at a failure and
 * return its error under the new value type without calling the function. Combine merges a
 * sequence of results into one, and Finally hands the whole result to a function whether it
 * succeeded or failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

// ReSharper disable once CheckNamespace
namespace Dorlavex.FluentSql.Functional
{
    public static class IResultExtensions
    {
        public static IResult<K, E> Bind<T, K, E>(this IResult<T, E> result, Func<T, IResult<K, E>> func)
        {
            // The failure check comes before the null check, so a null func throws only when the
            // result is a success.
            if (result.IsFailure) return Result.Failure<K, E>(result.Error);

            if (func == null) throw new ArgumentNullException(nameof(func));

            return func(result.Value);
        }

        public static IResult<IEnumerable<T>, E> Combine<T, E>(this IEnumerable<IResult<T, E>> results, Func<IEnumerable<E>, E> composerError)
        {
            // The sequence is materialised once so that the success check and the later value
            // projection read the same items.
            results = results.ToList();

            // Each result is converted to a UnitResult<E> so that Result.Combine can test them;
            // composerError merges the errors of the failed ones into a single E.
            var combined = Result.Combine(results.Select(r => (UnitResult<E>)(Result<T, E>)r), composerError);

            // The values are selected lazily over the materialised list, in the same order as the
            // input results.
            return combined.IsSuccess ? Result.Success<IEnumerable<T>, E>(results.Select(e => e.Value)) : Result.Failure<IEnumerable<T>, E>(combined.Error);
        }

        public static K Finally<T, K, E>(this IResult<T, E> result, Func<IResult<T, E>, K> func)
        {
            if (func == null) throw new ArgumentNullException(nameof(func));

            return func(result);
        }

        public static IResult<K, E> Map<T, K, E>(this IResult<T, E> result, Func<T, K> func)
        {
            if (result.IsFailure) return Result.Failure<K, E>(result.Error);

            if (func == null) throw new ArgumentNullException(nameof(func));

            return Result.Success<K, E>(func(result.Value));
        }

    }
}
