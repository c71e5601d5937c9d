/*
 * Wraps another ITypedHttpClient so that every call except HeadAsync runs inside a RetryPolicy,
 * and CreatePolicy builds a new one for each call. The policy handles four exception types and
 * takes its wait from RetryWait. Before each wait it logs the failed attempt and publishes an
 * event. RunAsync reads the outcome of the run and, on failure, rethrows the final exception
 * itself rather than a wrapper, so callers see the same exception type they would get from the
 * undecorated client.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Dorlavex.Sync.Client.Events;
using Dorlavex.Sync.Client.SyncApi.Exceptions;
using Shared.EventBus;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client.SyncApi
{
    /// <summary>
    /// Retries calls that failed on the way to the service (no connection, 502 from a proxy,
    /// an uncategorised 500) with a growing wait, publishing an
    /// ApiMethodAttemptExceptionOccurredEvent before each wait. After the last attempt the last
    /// exception is thrown.
    /// </summary>
    internal class TypedHttpClientRetryDecorator : ITypedHttpClient
    {
        /// <summary>
        /// Passed to WaitAndRetry and reported as the maximum in every log line and event; with the
        /// waits listed on RetryWait, a call that keeps failing waits 5+10+20+40 = 75 seconds in
        /// all.
        /// </summary>
        private const int MAX_ATTEMPTS = 5;

        public TypedHttpClientRetryDecorator(ITypedHttpClient decorated, ILogger logger, IEventBus eventBus)
        {
            Decorated = decorated;
            Logger = logger;
            // A null bus becomes a NullEventBus; a null logger is kept as it is and guarded with
            // ?. when logging.
            EventBus = eventBus ?? new NullEventBus();
        }

        private ITypedHttpClient Decorated { get; }

        private ILogger Logger { get; }

        private IEventBus EventBus { get; }

        /// <summary>
        /// Wait before the next attempt, given the number of the attempt that failed: 5s, 10s, 20s, 40s.
        /// Settable so tests need not wait.
        /// </summary>
        internal Func<int, TimeSpan> RetryWait { get; set; } = attemptNumber => TimeSpan.FromSeconds(5 * Math.Pow(2, attemptNumber - 1));

        /// <summary>
        /// Each lambda captures its arguments, so every attempt the policy makes sends the same URI
        /// and body.
        /// </summary>
        public Task DeleteAsync(string requestUri) => RunAsync(() => Decorated.DeleteAsync(requestUri));

        public Task<TResponse> GetAsync<TResponse>(string requestUri) => RunAsync(() => Decorated.GetAsync<TResponse>(requestUri));

        // Only asks whether an installer exists; a failure is an answer, so no retries.
        public Task<HttpResponseMessage> HeadAsync(Uri requestUri, CancellationToken cancellationToken) => Decorated.HeadAsync(requestUri, cancellationToken);

        public Task<TResponse> PatchAsync<TRequest, TResponse>(string requestUri, TRequest body) => RunAsync(() => Decorated.PatchAsync<TRequest, TResponse>(requestUri, body));

        public Task PostAsync(string requestUri) => RunAsync(() => Decorated.PostAsync(requestUri));

        public Task PostAsync<TRequest>(string requestUri, TRequest body) => RunAsync(() => Decorated.PostAsync(requestUri, body));

        public Task<TResponse> PostAsync<TRequest, TResponse>(string requestUri, TRequest body) => RunAsync(() => Decorated.PostAsync<TRequest, TResponse>(requestUri, body));

        public Task PostFileAsync(string requestUri, byte[] bytes, string partName, CancellationToken cancellationToken) => RunAsync(() => Decorated.PostFileAsync(requestUri, bytes, partName, cancellationToken));

        public Task PostXMLAsync(string requestUri, string xml, string fileName, CancellationToken cancellationToken) => RunAsync(() => Decorated.PostXMLAsync(requestUri, xml, fileName, cancellationToken));

        /// <summary>
        /// RetryWait is read when the policy is built, so a wait function set by a test applies
        /// from the next call on.
        /// </summary>
        private RetryPolicy CreatePolicy()
        {
            return new RetryPolicy()
                .Handle(typeof(HttpRequestException))
                .Handle(typeof(WebException))
                .Handle(typeof(BadGatewayException))
                .Handle(typeof(UncategorizedServerSideException))
                .WaitAndRetry(MAX_ATTEMPTS, RetryWait, (exception, wait, attemptNumber) =>
                {
                    // For example, when attempt 2 fails the log reads "Attempt 2 of 5", and with
                    // the default wait the event's NextAttempt is 10 seconds.
                    Logger?.Debug($"Attempt {attemptNumber} of {MAX_ATTEMPTS} failed: {exception.Message}");
                    EventBus.Notify(new ApiMethodAttemptExceptionOccurredEvent
                    {
                        AttemptNumber = attemptNumber,
                        Exception = exception,
                        MaximumAttempts = MAX_ATTEMPTS,
                        NextAttempt = wait
                    });
                });
        }

        private async Task RunAsync(Func<Task> call)
        {
            var result = await CreatePolicy().ExecuteAsync(call);
            if (result.Outcome == OutcomeType.Failure)
            {
                // ExceptionDispatchInfo rethrows the captured exception with its original stack
                // trace instead of wrapping it in a new one.
                ExceptionDispatchInfo.Capture(result.FinalException).Throw();
            }
        }

        private async Task<T> RunAsync<T>(Func<Task<T>> call)
        {
            // The generic overload uses ExecuteAndCaptureAsync, so the call's value and the
            // outcome come back together; Result is returned only when the outcome is not Failure.
            var result = await CreatePolicy().ExecuteAndCaptureAsync(call);
            if (result.Outcome == OutcomeType.Failure)
            {
                ExceptionDispatchInfo.Capture(result.FinalException).Throw();
            }
            return result.Result;
        }
    }
}
