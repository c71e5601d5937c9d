/*
 * Creates the IOrganisation for the current instance. On premise, the ID comes from the
 * InstanceUUID organisation setting. In the cloud, the ID comes from the organisation record
 * returned by the injected subdomain lookup.
 */
using System;
using Dorlavex.Cloud.Models;
using Dorlavex.Identity;
using Shared;
using Shared.App;
using Shared.Models;
using Dorlavex.App;

namespace Dorlavex.App
{
    /// <inheritdoc />
    public class OrganisationFactory: IOrganisationFactory
    {
        public OrganisationFactory(Func<Subdomain, Organisation> cloudOrganisationProvider, IOrganisationSettingValueProvider settingValueProvider)
        {
            CloudOrganisationProvider = cloudOrganisationProvider;
            SettingValueProvider = settingValueProvider;
        }
        private Func<Subdomain, Organisation> CloudOrganisationProvider { get; }
        private IOrganisationSettingValueProvider SettingValueProvider { get; }

        /// <inheritdoc />
        public IOrganisation Create(bool isCloud, Subdomain subdomain, IConnectionStrings connectionStrings)
        {
            // The subdomain is not used at all for on-premise instances.
            if (!isCloud)
            {
                return CreateForOnPrem(connectionStrings);
            }

            return CreateForCloud(subdomain, connectionStrings);
        }

        private IOrganisation CreateForOnPrem(IConnectionStrings connectionStrings)
        {
            return new OnPremOrganisation(GetOrganisationIDForOnPremise(), connectionStrings);
        }

        /// <summary>
        /// An empty or missing InstanceUUID gives OrganisationID.NONE without logging. A value that
        /// is not a GUID, such as "abc", is logged as an error and also gives NONE, so this method
        /// never throws on bad input.
        /// </summary>
        private OrganisationID GetOrganisationIDForOnPremise()
        {
            string settingValue = SettingValueProvider.GetValue("InstanceUUID");

            if (string.IsNullOrEmpty(settingValue))
                return OrganisationID.NONE;

            if (Guid.TryParse(settingValue, out var guid))
                return OrganisationID.Create(guid);

            Logger.Error("Unable to parse InstanceUUID setting value {settingValue} as a GUID", settingValue);

            return OrganisationID.NONE;
        }

        private static NLog.Logger Logger { get; } = NLog.LogManager.GetCurrentClassLogger();

        private IOrganisation CreateForCloud(Subdomain subdomain, IConnectionStrings connectionStrings)
        {
            // The lookup delegate runs on every Create call; only its OrganisationUUID is kept.
            // The subdomain and connection strings are passed through unchanged.
            return new CloudOrganisation(OrganisationID.Create(CloudOrganisationProvider(subdomain).OrganisationUUID), subdomain, connectionStrings);
        } 
    }
}
