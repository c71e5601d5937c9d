/*
 * Reacts to database-delete events by asking a per-database delete job service to remove the
 * database, but only when that database's settings mark it for the next-gen path. The settings and
 * the delete service are both built per database ID through injected factories. The licence
 * context is created fresh on each check.
 */
using System;
using Dorlavex.App.Settings;
using Dorlavex.Jobs.NextGenETL;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Events;
using Dorlavex.Master.Settings.TypedValues;
using Shared.EventBus;

namespace Dorlavex.EventHandlers.DatabaseDelete
{
    // ReSharper disable once InconsistentNaming
    public class NextGenDatabaseDeleteEventHandler
        : IEventHandler
    {
        private readonly Func<int, INextGenDeleteDatabaseJobService> _serviceFactory;
        private readonly Func<ILicenceSettingContext> _licenceSettingContextFactory;
        private readonly Func<int, INextGenETLSettings> _settingsFactory;

        public NextGenDatabaseDeleteEventHandler(
            Func<int, INextGenDeleteDatabaseJobService> serviceFactory,
            Func<int, INextGenETLSettings> settingsFactory,
            Func<ILicenceSettingContext> licenceSettingContextFactory
        )
        {
            _serviceFactory = serviceFactory;
            _settingsFactory = settingsFactory ?? throw new ArgumentNullException(nameof(settingsFactory));
            _licenceSettingContextFactory = licenceSettingContextFactory ?? throw new ArgumentNullException(nameof(licenceSettingContextFactory));
        }

        private INextGenETLSettings GetSettings(int databaseID)
        {
            return _settingsFactory(databaseID);
        }

        private bool HasNextGenEnabled(int databaseId)
        {
            var settings = GetSettings(databaseId);

            // An empty or whitespace lambda name turns the path off, whatever the flags or licence
            // say.
            if (string.IsNullOrWhiteSpace(settings.BuildLambdaName.Value)) return false;

            var isSupportedBuildLambdaNameValue = settings.FeatureFlag.TypedValue;
            var bfEtl = settings.BF_ETL.TypedValue;
            var licenceBudgeting = _licenceSettingContextFactory().Licence_Budgeting_And_Forecasting;

            // && binds tighter than ||, so this is true when both BF_ETL and the budgeting licence
            // are true, or when the feature flag is SdkServerless or ContainerServerless. For
            // example, BF_ETL false with the flag set to ContainerServerless still gives true.
            return bfEtl && licenceBudgeting ||
                   // are you in the NextGen testing feature flags?
                   (isSupportedBuildLambdaNameValue == NextGenETLSettingValue.SdkServerless ||
                    isSupportedBuildLambdaNameValue == NextGenETLSettingValue.ContainerServerless);
        }

        public void Handle(IEvent theEvent)
        {
            var @event = theEvent as DatabaseDeleteEvent;

            // Other event types cast to null and return here, so a settings lookup only happens
            // for delete events.
            if (@event == null || !HasNextGenEnabled(@event.DatabaseID)) return;

            // The build GUID is handed to the delete service as its string form.
            _serviceFactory(@event.DatabaseID).DeleteDatabase(@event.DatabaseID, @event.BuildID.ToString());
        }
    }
}
