using System;
using CSharpFunctionalExtensions;

namespace Shared.FunctionalExtensions
{
    /// <summary>
    /// LINQ query syntax over the non-generic Result, which carries no value: its range variable is the
    /// (successful) Result itself. A failure passes through and nothing after it runs.
    /// </summary>
    public static class ResultQueryExtensions
    {
        public static Result<TR> Select<TR>(this Result result, Func<Result, TR> selector) =>
            result.IsSuccess ? Result.Success(selector(result)) : Result.Failure<TR>(result.Error);

        public static Result<TR> SelectMany<T, TR>(this Result<T> result, Func<T, Result> bind, Func<T, Result, TR> project)
        {
            if (result.IsFailure)
                return Result.Failure<TR>(result.Error);

            var next = bind(result.Value);
            return next.IsSuccess ? Result.Success(project(result.Value, next)) : Result.Failure<TR>(next.Error);
        }
    }
}
