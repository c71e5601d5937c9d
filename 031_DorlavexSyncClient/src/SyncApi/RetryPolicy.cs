/*
 * Runs a piece of work repeatedly until it succeeds or a configured attempt limit is reached.
 * Handle registers exception types, and WaitAndRetry sets the attempt limit, wait function and
 * notification callback. Both return the same instance so they chain, and both should be called
 * before any Execute method. All four Execute variants share one loop: success returns a
 * Successful result, and an exception of an unregistered type is rethrown. A registered exception
 * either ends in a Failure result carrying it, or is reported and followed by a blocking wait
 * before the next attempt.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client.SyncApi
{
    internal class RetryPolicy
    {
        public RetryPolicy()
        {
            HandledExceptionTypes = new List<Type>();
        }

        /// <summary>
        /// Stays 0 until WaitAndRetry sets it, and with 0 or 1 the first handled exception returns
        /// Failure at once. With 3, the work runs at most three times and the wait function is
        /// asked for attempts 1 and 2.
        /// </summary>
        public int MaxAttempts { get; private set; }

        public Action<Exception, TimeSpan, int> OnExceptionAction { get; private set; }

        /// <summary>
        /// Called with the number of the attempt that just failed. It is only invoked when another
        /// attempt follows, so it must be non-null whenever MaxAttempts exceeds 1.
        /// </summary>
        public Func<int, TimeSpan> RetryWaitFunc { get; private set; }

        private List<Type> HandledExceptionTypes { get; }

        public PolicyResult Execute(Action doWork)
        {
            var attemptNumber = 0;

            while (true)
            {
                attemptNumber++;
                try
                {
                    doWork();
                    return new PolicyResult {Outcome = OutcomeType.Successful};
                }
                catch (Exception ex)
                {
                    // Matching is on the exact runtime type through List.Contains, so a subclass
                    // of a registered exception type is not handled. The bare throw rethrows with
                    // the original stack.
                    if (!HandledExceptionTypes.Contains(ex.GetType()))
                        throw;
                    // Running out of attempts is reported through the result rather than thrown,
                    // so callers must check Outcome and FinalException.
                    if (attemptNumber >= MaxAttempts)
                        return new PolicyResult {Outcome = OutcomeType.Failure, FinalException = ex};

                    var retryWait = RetryWaitFunc(attemptNumber);
                    OnExceptionAction?.Invoke(ex, retryWait, attemptNumber);
                    Thread.Sleep(retryWait);
                }
            }
        }

        public PolicyResult<T> ExecuteAndCapture<T>(Func<T> doWork)
        {
            var attemptNumber = 0;

            while (true)
            {
                attemptNumber++;
                try
                {
                    var result = doWork();
                    return new PolicyResult<T>
                    {
                        Outcome = OutcomeType.Successful,
                        Result = result
                    };
                }
                catch (Exception ex)
                {
                    if (!HandledExceptionTypes.Contains(ex.GetType()))
                        throw;
                    if (attemptNumber >= MaxAttempts)
                        return new PolicyResult<T>
                        {
                            Outcome = OutcomeType.Failure,
                            FinalException = ex
                        };

                    var retryWait = RetryWaitFunc(attemptNumber);
                    OnExceptionAction?.Invoke(ex, retryWait, attemptNumber);
                    Thread.Sleep(retryWait);
                }
            }
        }

        public async Task<PolicyResult<T>> ExecuteAndCaptureAsync<T>(Func<Task<T>> doWork)
        {
            var attemptNumber = 0;

            while (true)
            {
                attemptNumber++;
                try
                {
                    // A null doWork yields a null task, and awaiting it throws
                    // NullReferenceException inside the try, so it is retried only if that type
                    // was registered.
                    var result = await doWork?.Invoke();
                    return new PolicyResult<T>
                    {
                        Outcome = OutcomeType.Successful,
                        Result = result
                    };
                }
                catch (Exception ex)
                {
                    if (!HandledExceptionTypes.Contains(ex.GetType()))
                        throw;
                    if (attemptNumber >= MaxAttempts)
                        return new PolicyResult<T>
                        {
                            Outcome = OutcomeType.Failure,
                            FinalException = ex
                        };

                    var retryWait = RetryWaitFunc(attemptNumber);
                    OnExceptionAction?.Invoke(ex, retryWait, attemptNumber);
                    // The async variants also wait with Thread.Sleep, which holds the calling
                    // thread for the whole delay instead of yielding it.
                    Thread.Sleep(retryWait);
                }
            }
        }

        public async Task<PolicyResult> ExecuteAsync(Func<Task> doWork)
        {
            var attemptNumber = 0;

            while (true)
            {
                attemptNumber++;
                try
                {
                    await doWork?.Invoke();
                    return new PolicyResult {Outcome = OutcomeType.Successful};
                }
                catch (Exception ex)
                {
                    if (!HandledExceptionTypes.Contains(ex.GetType()))
                        throw;
                    if (attemptNumber >= MaxAttempts)
                        return new PolicyResult {Outcome = OutcomeType.Failure, FinalException = ex};

                    var retryWait = RetryWaitFunc(attemptNumber);
                    OnExceptionAction?.Invoke(ex, retryWait, attemptNumber);
                    Thread.Sleep(retryWait);
                }
            }
        }

        public RetryPolicy Handle(Type exceptionType)
        {
            // Registering the same type twice only adds a duplicate entry and changes no
            // behaviour.
            HandledExceptionTypes.Add(exceptionType);
            return this;
        }

        public RetryPolicy WaitAndRetry(int maxAttempts, Func<int, TimeSpan> retryWaitFunc,
            Action<Exception, TimeSpan, int> onExceptionAction)
        {
            // Each call replaces all three settings from any earlier call.
            MaxAttempts = maxAttempts;
            RetryWaitFunc = retryWaitFunc;
            OnExceptionAction = onExceptionAction;
            return this;
        }
    }

    internal class PolicyResult<T> : PolicyResult
    {
        public T Result { get; set; }
    }

    internal class PolicyResult
    {
        /// <summary>
        /// Set only on Failure, to the last exception caught. In that case Result in
        /// PolicyResult&lt;T&gt; stays at its default.
        /// </summary>
        public Exception FinalException { get; set; }

        public OutcomeType Outcome { get; set; }
    }
}
