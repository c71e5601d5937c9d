/*
 * Runs an operation over each input inside one outer unit of work, collecting a result per input,
 * and commits the whole batch only if every item succeeded. Each item runs in its own nested
 * begin/commit; a thrown exception is logged, that item is rolled back and it is recorded as an
 * internal-server-error failure rather than stopping the loop. The caller's createResult delegate
 * then shapes the final result from a success flag, the outputs and index-aligned errors. The
 * second overload follows the same flow for operations that return no value.
 */
using CSharpFunctionalExtensions;
using NLog;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.QueryHandlers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Domain
{
    public static class UnitOfWorkExtensions
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static async Task<TResult> InvokeBulkProcess<TInput, TOutput, TResult>(
            this IUnitOfWork unitOfWork,
            IList<TInput> inputs,
            Operation<TInput, Result<TOutput, IList<Error>>> operation,
            CreateResult<TOutput, IList<Error>, TResult> createResult)
        {
            // Holds one entry per input, in input order, so errors can be lined up with inputs
            // afterwards.
            var results = new List<Result<TOutput, IList<Error>>>();

            await unitOfWork.BeginAsync();
            try
            {
                foreach (var input in inputs)
                {
                    try
                    {
                        // The item is committed even when the operation returns a failure result;
                        // only a thrown exception takes the rollback path below.
                        await unitOfWork.BeginAsync();
                        var result = await operation(input);
                        results.Add(result);
                        unitOfWork.Commit();
                    }
                    catch (Exception exception)
                    {
                        Logger.Error(exception);
                        unitOfWork.Rollback();

                        // The id is null when the input does not implement IHasId.
                        var id = (input as IHasId)?.Id;
                        results.Add(Result.Failure<TOutput, IList<Error>>(new List<Error> { Errors.General.InternalServerError(id) }));
                    }
                }


            }
            catch (Exception exception)
            {
                // Failures outside the per-item handler roll back and rethrow instead of being
                // reported as results. A failed outer BeginAsync has nothing to roll back and
                // throws before this.
                Logger.Error(exception);
                unitOfWork.Rollback();
                throw;
            }
            // A failure from either source discards all outputs and rolls back the outer unit;
            // errors stay index-aligned, null for each success, so three inputs where only the
            // second fails give [null, errors, null].
            if (results.Any(r => r.IsFailure))
            {
                unitOfWork.Rollback();
                return createResult(
                    false,
                    new List<TOutput>(),
                    results.Select(r => r.IsSuccess ? null : r.Error));
            }

            // Empty input reaches here with no results and counts as success; createResult runs
            // before Commit, so if it throws, nothing is committed.
            var taskResult = createResult(
                true,
                results.Select(r => r.Value),
                new List<IList<Error>>());
            unitOfWork.Commit();
            return taskResult;

        }

        /// <summary>
        /// Same flow for operations that return no value; a success passes only an empty error
        /// list.
        /// </summary>
        public static async Task<TResult> InvokeBulkProcess<TInput, TResult>(
            this IUnitOfWork unitOfWork,
            IList<TInput> inputs,
            Operation<TInput, UnitResult<IList<Error>>> operation,
            CreateResult<IList<Error>, TResult> createResult)
        {
            var results = new List<UnitResult<IList<Error>>>();

            await unitOfWork.BeginAsync();
            try
            {
                foreach (var input in inputs)
                {
                    try
                    {
                        await unitOfWork.BeginAsync();
                        var result = await operation(input);
                        results.Add(result);
                        unitOfWork.Commit();
                    }
                    catch (Exception exception)
                    {
                        Logger.Error(exception);
                        unitOfWork.Rollback();

                        var id = (input as IHasId)?.Id;
                        results.Add(UnitResult.Failure<IList<Error>>(new List<Error> { Errors.General.InternalServerError(id) }));
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
                unitOfWork.Rollback();
                throw;
            }
            // As above, the outer unit is rolled back if any item failed, and errors are
            // index-aligned with null for each success.
            if (results.Any(r => r.IsFailure))
            {
                unitOfWork.Rollback();
                return createResult(
                    false,
                    results.Select(r => r.IsSuccess ? null : r.Error));
            }

            var taskResult = createResult(
                true,
                new List<IList<Error>>());
            unitOfWork.Commit();
            return taskResult;
        }


        /// <summary>
        /// Async step applied to one input.
        /// </summary>
        public delegate Task<TOutput> Operation<in TInput, TOutput>(TInput input);

        /// <summary>
        /// Builds the caller's result from the success flag and per-input errors.
        /// </summary>
        public delegate TResult CreateResult<in TError, out TResult>(
            bool success,
            IEnumerable<TError> errors);
        public delegate TResult CreateResult<in TOutput, in TError, out TResult>(
            bool success,
            IEnumerable<TOutput> outputs,
            IEnumerable<TError> errors);
    }
}
