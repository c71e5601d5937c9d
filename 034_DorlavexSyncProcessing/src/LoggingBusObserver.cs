using System;
using System.Threading.Tasks;
using MassTransit;
using NLog;

namespace Dorlavex.Sync.Processing
{
    /// <summary>
    /// Attaches a logger to the MassTransit bus lifecycle events.
    /// </summary>
    public class LoggingBusObserver : IBusObserver
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Called if the bus failed to create.
        /// </summary>
        /// <param name="exception">The exception thrown.</param>
        public void CreateFaulted(Exception exception)
        {
            // Only the exception and a fixed message are logged; there is no bus instance to
            // report at this point.
            Logger.Error(exception, "Failed to create the MassTransit bus.");
        }

        /// <summary>
        /// Called after the bus has been created.
        /// </summary>
        /// <param name="bus">The bus that was created.</param>
        public void PostCreate(IBus bus)
        {
            Logger.Info("Successfully created the MassTransit bus.");
        }

        /// <summary>
        /// Called after the bus has been started.
        /// </summary>
        /// <param name="bus">The bus that was started.</param>
        /// <param name="busReady">Completes when the bus is ready.</param>
        /// <returns>An asynchronous Task.</returns>
        public async Task PostStart(IBus bus, Task<BusReady> busReady)
        {
            Logger.Info("Successfully started the MassTransit bus.");

            // The awaited task completes only once the bus is ready, so the endpoint addresses are
            // logged after the start message and only for a bus that actually became ready.
            var ready = await busReady;

            // One line is logged per receive endpoint; a bus with no endpoints logs nothing here.
            foreach (var receiveEndpointReady in ready.Host.ReceiveEndpoints)
                Logger.Info("Receive endpoint {endpointAddress} is configured and ready.", receiveEndpointReady.InputAddress);
        }

        /// <summary>
        /// Called after the bus has been stopped.
        /// </summary>
        /// <param name="bus">The bus that has been stopped.</param>
        /// <returns>An asynchronous Task.</returns>
        public Task PostStop(IBus bus)
        {
            Logger.Info("MassTransit bus has been stopped.");

            // These hooks do no asynchronous work, so a completed task is returned to keep the bus
            // lifecycle from waiting.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called before the bus is started.
        /// </summary>
        /// <param name="bus">The bus being started.</param>
        /// <returns>An asynchronous Task.</returns>
        public Task PreStart(IBus bus)
        {
            Logger.Info("Attempting to start the MassTransit bus.");

            return Task.CompletedTask;
        }

        /// <summary>
        /// Called before the bus is stopped.
        /// </summary>
        /// <param name="bus">The bus that is being shut-down.</param>
        /// <returns>An asynchronous Task.</returns>
        public Task PreStop(IBus bus)
        {
            Logger.Info("Attempting to stop the MassTransit bus.");

            return Task.CompletedTask;
        }

        /// <summary>
        /// Called if the bus failed to start.
        /// </summary>
        /// <param name="bus">The bus that faulted.</param>
        /// <param name="exception">The exception thrown during startup.</param>
        public Task StartFaulted(IBus bus, Exception exception)
        {
            // Logging here does not rethrow, so the start failure itself is still reported to the
            // caller by the bus.
            Logger.Error(exception, "Failed to start the MassTransit bus.");

            return Task.CompletedTask;
        }

        /// <summary>
        /// Called if the bus failed to stop (after StopTimeout).
        /// </summary>
        /// <param name="bus">The bus that has faulted during shutdown.</param>
        /// <param name="exception">The exception thrown.</param>
        /// <returns>An asynchronous Task.</returns>
        public Task StopFaulted(IBus bus, Exception exception)
        {
            Logger.Error(exception, "Failed to stop the MassTransit bus.");

            return Task.CompletedTask;
        }
    }
}
