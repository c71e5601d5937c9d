/*
 * Runs an async action, and if it throws ServiceRestartedException, posts the retry message on the
 * event bus and runs it exactly once more. An exception from the second attempt, or any other
 * exception type from the first, goes to the caller.
 */
using System;
using System.Threading.Tasks;
using Dorlavex.Sync.Client.Events;
using Dorlavex.Sync.Client.SyncApi;
using Shared.EventBus;

namespace Dorlavex.Sync.Client
{
    internal class ServiceRestartedRetryWrapper
    {
        public ServiceRestartedRetryWrapper(IEventBus eventBus)
        {
            EventBus = eventBus;
        }

        private IEventBus EventBus { get; }

        public async Task DoWithOneRetryOnServiceRestart(Func<Task> action, string retryMessage)
        {
            try
            {
                await action();
            }
            catch (ServiceRestartedException)
            {
                EventBus.Notify(new CurrentActionChangedEvent(retryMessage));
                await action();
            }
        }
    }
}
