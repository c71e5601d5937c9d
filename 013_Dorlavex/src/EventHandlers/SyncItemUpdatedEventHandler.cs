using System;
using Shared.EventBus;
using Dorlavex.Sync.Server.Events;
using Shared.Web.Infrastructure;
using Shared.EventBus.EventInterfaces;

namespace Dorlavex.EventHandlers
{
    internal class SyncItemUpdatedEventHandler
        : IEventHandler
    {
        public SyncItemUpdatedEventHandler(IAppContext appContext)
        {
            AppContext = appContext;
        }

        private IAppContext AppContext { get; }

        /// <summary>
        /// Handles the sync source end event to validate if an exchange rate snapshot rebuild is required or not.
        /// </summary>
        /// <param name="theEvent"></param>
        public void Handle(IEvent theEvent)
        {
            // Only ISyncSourceSyncEndedEvent instances are handled; any other event returns
            // without error.
            if (!(theEvent is ISyncSourceSyncEndedEvent syncEndedEvent)) return;

            // check subscription and feature flag
            var hasCorrectSubscription = AppContext.IsFinancialStatementsAccessibleToCurrentUser();
            var hasFeatureFlagEnabled = AppContext.Master.FeatureFlagRepository.Feature_FSMultiCurrency;

            // Both the subscription and the multi-currency feature flag are required.
            if (!hasCorrectSubscription || !hasFeatureFlagEnabled) return;

            AppContext.Master.ExchangeRateAndSyncService.HandleSyncItemUpdateEvent(syncEndedEvent);
        }
    }
}
