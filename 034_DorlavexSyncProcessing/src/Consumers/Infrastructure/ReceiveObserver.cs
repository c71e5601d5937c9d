using System;
using System.Threading.Tasks;
using MassTransit;
using NLog;

namespace Dorlavex.Sync.Processing.Consumers.Infrastructure
{
    /// <summary>
    /// Observer that logs receive and consume faults.
    /// </summary>
    public class ReceiveObserver : IReceiveObserver
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public Task ConsumeFault<T>(
            ConsumeContext<T> context,
            TimeSpan duration,
            string consumerType,
            Exception exception)
            where T : class
        {
            // Fault exception is unexpected, but is logged and re-checked by mass transit
            // Once failing too many times it will go in the DeadLetter and will be logged by another logger
            Logger.Debug(exception, "ConsumeFault raised.");
            return Task.CompletedTask;
        }

        public Task PostConsume<T>(ConsumeContext<T> context, TimeSpan duration, string consumerType)
            where T : class
        {
            return Task.CompletedTask;
        }

        public Task PostReceive(ReceiveContext context)
        {
            return Task.CompletedTask;
        }

        public Task PreReceive(ReceiveContext context)
        {
            return Task.CompletedTask;
        }

        public Task ReceiveFault(ReceiveContext context, Exception exception)
        {
            // Fault exception is unexpected, but is logged and re-checked by mass transit
            // Once failing too many times it will go in the DeadLetter and will be logged by another logger
            Logger.Debug(exception, "ReceiveFault raised");
            return Task.CompletedTask;
        }
    }
}
