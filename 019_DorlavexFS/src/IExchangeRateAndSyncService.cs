using Dorlavex.FS.Models;
using Shared.EventBus.EventInterfaces;

namespace Dorlavex.FS
{
    /// <summary>
    /// Exchange rates that come from a synced source: the source's configuration, and the reload
    /// when that source's sync ends.
    /// </summary>
    public interface IExchangeRateAndSyncService
    {
        void SetExchangeRates(ExchangeRateSyncSourceConfig exchangeRateSyncSourceConfig);

        void HandleSyncItemUpdateEvent(ISyncSourceSyncEndedEvent onUpdateEvent);
    }
}
