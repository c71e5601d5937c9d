using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Dorlavex.Sync.Client.Events;
using Dorlavex.Sync.Client.SyncApi.Exceptions;
using Shared.EventBus;

namespace Dorlavex.Sync.Client.SyncApi
{
    /// <summary>
    /// When a call fails because the service can't be reached, asks the service's ping endpoint
    /// how it is. If it is up, the failure stands. If it is down or upgrading, waits for it,
    /// publishing a ServiceStatusChangedEvent at each check; once it is back the call fails with
    /// ServiceRestartedException (the server lost the session's state, so the caller retries the
    /// step), and if it stays away the call fails with ServiceConnectionLostException.
    /// </summary>
    internal class TypedHttpClientServiceCheckerDecorator : ITypedHttpClient
    {
        private const int MAX_CHECKS = 60;

        public TypedHttpClientServiceCheckerDecorator(ITypedHttpClient decorated, IServiceChecker serviceChecker, IEventBus eventBus, CancellationToken cancellationToken)
        {
            Decorated = decorated;
            ServiceChecker = serviceChecker;
            EventBus = eventBus ?? new NullEventBus();
            CancellationToken = cancellationToken;
        }

        private ITypedHttpClient Decorated { get; }

        private IServiceChecker ServiceChecker { get; }

        private IEventBus EventBus { get; }

        private CancellationToken CancellationToken { get; }

        /// <summary>
        /// Time between two checks of the service (one minute). Settable so tests need not wait.
        /// </summary>
        internal TimeSpan CheckInterval { get; set; } = TimeSpan.FromMinutes(1);

        public Task DeleteAsync(string requestUri) => RunAsync(() => Decorated.DeleteAsync(requestUri));

        public Task<TResponse> GetAsync<TResponse>(string requestUri) => RunAsync(() => Decorated.GetAsync<TResponse>(requestUri));

        public Task<HttpResponseMessage> HeadAsync(Uri requestUri, CancellationToken cancellationToken) => Decorated.HeadAsync(requestUri, cancellationToken);

        public Task<TResponse> PatchAsync<TRequest, TResponse>(string requestUri, TRequest body) => RunAsync(() => Decorated.PatchAsync<TRequest, TResponse>(requestUri, body));

        public Task PostAsync(string requestUri) => RunAsync(() => Decorated.PostAsync(requestUri));

        public Task PostAsync<TRequest>(string requestUri, TRequest body) => RunAsync(() => Decorated.PostAsync(requestUri, body));

        public Task<TResponse> PostAsync<TRequest, TResponse>(string requestUri, TRequest body) => RunAsync(() => Decorated.PostAsync<TRequest, TResponse>(requestUri, body));

        public Task PostFileAsync(string requestUri, byte[] bytes, string partName, CancellationToken cancellationToken) => RunAsync(() => Decorated.PostFileAsync(requestUri, bytes, partName, cancellationToken));

        public Task PostXMLAsync(string requestUri, string xml, string fileName, CancellationToken cancellationToken) => RunAsync(() => Decorated.PostXMLAsync(requestUri, xml, fileName, cancellationToken));

        private async Task RunAsync(Func<Task> call)
        {
            await RunAsync(async () =>
            {
                await call();
                return true;
            });
        }

        private async Task<T> RunAsync<T>(Func<Task<T>> call)
        {
            try
            {
                return await call();
            }
            catch (Exception ex) when (IsServiceUnreachable(ex))
            {
                if (!await WaitForServiceAsync())
                {
                    throw;
                }
                throw new ServiceRestartedException();
            }
        }

        private static bool IsServiceUnreachable(Exception ex)
        {
            return ex is HttpRequestException || ex is WebException || ex is BadGatewayException;
        }

        private async Task<bool> WaitForServiceAsync()
        {
            var status = await ServiceChecker.GetStatus();
            if (status == ServiceStatus.Available)
            {
                // The service answers, so the failure was about this call: let it stand.
                return false;
            }

            for (var check = 1; check <= MAX_CHECKS; check++)
            {
                EventBus.Notify(new ServiceStatusChangedEvent { ServiceStatus = status, NextCheck = DateTime.UtcNow + CheckInterval });
                await Task.Delay(CheckInterval, CancellationToken);

                status = await ServiceChecker.GetStatus();
                if (status == ServiceStatus.Available)
                {
                    EventBus.Notify(new ServiceStatusChangedEvent { ServiceStatus = status });
                    return true;
                }
            }

            throw new ServiceConnectionLostException();
        }
    }
}
