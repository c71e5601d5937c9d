/*
 * Handles an exception that ended a source sync. It first writes the exception to the Windows
 * Application event log, ignoring any failure there, then logs it. Server-side-processing and
 * connection-lost exceptions stop at logging. Other exceptions are classed as server or client
 * side and, when the server source is known, reported to the service. A session failure goes
 * through FailSourceSyncAsync and a failure with no session through PostNonSessionErrorAsync. Each
 * send is retried once on a service restart, and a failed send is logged rather than thrown.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.EventBus;
using Shared.Extensions;
using Shared.Logging.Logger;
using Dorlavex.Sync.Client.Events;
using Dorlavex.Sync.Client.SyncApi;
using Dorlavex.Sync.Client.SyncApi.Exceptions;

namespace Dorlavex.Sync.Client
{
    internal class SourceSessionExceptionHandler
    {
        /// <summary>
        /// Event IDs let the event log tell item failures (1) apart from source-level failures (2).
        /// </summary>
        private const int ITEM_ERROR_LOG_ID = 1;
        private const int SOURCE_ERROR_LOG_ID = 2;

        public SourceSessionExceptionHandler(Func<ISyncApiClient> syncApiClientProvider,
            ServiceRestartedRetryWrapper serviceRestartedRetryWrapper, IEventBus eventBus, ILogger logger)
        {
            SyncApiClientProvider = syncApiClientProvider;
            ServiceRestartedRetryWrapper = serviceRestartedRetryWrapper;
            EventBus = eventBus;
            Logger = logger;
        }

        Func<ISyncApiClient> SyncApiClientProvider { get; }

        private ServiceRestartedRetryWrapper ServiceRestartedRetryWrapper { get; }

        private IEventBus EventBus { get; }
        private ILogger Logger { get; }

        public async Task OnExceptionAsync(SourceDto serverSource, Exception exception, bool syncStarted,
            CancellationToken cancellationToken)
        {
            try
            {
                if (exception is ItemFailedException)
                {
                    // Item failures use the exception's own EventViewerMessage; everything else
                    // uses the full GetMessage text.
                    WriteToApplicationEventLog(((ItemFailedException) exception).EventViewerMessage,
                        ITEM_ERROR_LOG_ID);
                }
                else
                {
                    WriteToApplicationEventLog(exception.GetMessage(), SOURCE_ERROR_LOG_ID);
                }
            }
            catch (Exception)
            {
                // Any failure writing the event log is dropped so that it can't stop the logging
                // and service notification below.
                ;
            }

            // These two types return after logging, so no failure notification is sent to the
            // service for them.
            if (exception is ServerSideProcessingException ||
                exception is ServiceConnectionLostException)
            {
                Logger.Error("Sync failed." + Environment.NewLine + exception.GetMessage());
                return;
            }

            var sb = new StringBuilder();
            var serverside = false;

            sb.AppendLine("Sync failed.");

            if (exception is HttpResponseException)
            {
                var httpResponseException = (HttpResponseException) exception;

                // A status code counts as server side when its decimal form starts with "5", e.g.
                // 503 gives "503" and server side, while 404 gives client side. Non-HTTP
                // exceptions are always client side.
                serverside = ((int) httpResponseException.StatusCode).ToString().StartsWith("5", StringComparison.Ordinal);

                sb.AppendLine(httpResponseException.Message);
                sb.AppendLine($"{(int) httpResponseException.StatusCode} " +
                              httpResponseException.StatusCode +
                              " " +
                              httpResponseException.ReasonPhrase);

                sb.AppendLine(httpResponseException.ResponseContent);
            }
            else
            {
                sb.AppendLine(exception.GetMessage());
            }

            var errorTypeString = serverside ? "Server side error" : "Client side error";

            Logger.Error(errorTypeString + Environment.NewLine + sb);

            // With no server source there is nothing to attach the failure to, so only an info
            // line is logged.
            if (serverSource != null)
            {
                await SendFailureNotificationToService(serverSource,
                    errorTypeString,
                    exception,
                    syncStarted,
                    cancellationToken);
            }
            else
            {
                Logger.Info("Server source is not known. Failure notification is not sent to service.");
            }
        }

        private async Task SendFailureNotificationToService(SourceDto serverSource,
            string errorTypeString,
            Exception exception,
            bool syncStarted,
            CancellationToken cancellationToken)
        {
            try
            {
                // Only the exception's Message goes to the service, not the HTTP details logged
                // above, e.g. "Server side error: " followed by that message.
                var messageToSend = errorTypeString + ": " + exception.Message;

                // syncStarted chooses between failing the open session and posting an error that
                // needs no session.
                if (syncStarted)
                {
                    await ServiceRestartedRetryWrapper
                        .DoWithOneRetryOnServiceRestart(
                            async () =>
                            {
                                await FailSourceSyncAsync(serverSource, messageToSend, cancellationToken);
                            }, "Service has restarted. Resending failure notification to service.");
                }
                else
                {
                    await ServiceRestartedRetryWrapper
                        .DoWithOneRetryOnServiceRestart(async () =>
                            {
                                await SendNonSessionErrorAsync(serverSource, messageToSend, cancellationToken);
                            },
                            "Service has restarted. Resending failure notification to service.");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Unable to log failure for source." + Environment.NewLine + ex.GetMessage());
            }
        }

        private async Task FailSourceSyncAsync(SourceDto serverSource, string message,
            CancellationToken cancellationToken)
        {
            // The token is checked at the start of each attempt, including the retry after a
            // service restart.
            cancellationToken.ThrowIfCancellationRequested();
            EventBus.Notify(new CurrentActionChangedEvent("Source failed. Sending log to service."));
            // The provider is called on every attempt, so a retry uses whichever client it returns
            // at that time.
            await SyncApiClientProvider().FailSourceSyncAsync(serverSource, message);
        }

        private async Task SendNonSessionErrorAsync(SourceDto serverSource, string message,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            EventBus.Notify(new CurrentActionChangedEvent(
                "Source failed without establishing a session. Sending error to service."));
            await SyncApiClientProvider().PostNonSessionErrorAsync(serverSource, message);
        }

        private void WriteToApplicationEventLog(string message, int eventID)
        {
            // Writes under the "Sync" event source as an Error entry with the given event ID.
            EventLog.WriteEntry("Sync", message, EventLogEntryType.Error, eventID);
        }
    }
}
