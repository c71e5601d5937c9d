/*
 * Builds the on-premise organisation from the InstanceUUID organisation setting and the connection
 * string provider. GetOrganisation turns the setting into an OrganisationID and pairs it with the
 * provider. The provider must also implement IConnectionStrings, or the cast throws
 * InvalidCastException. A missing, empty or non-GUID setting yields OrganisationID.NONE, and only
 * the non-GUID case logs an error.
 */
using Dorlavex.Identity;
using Shared.App;
using Shared.App.Session;
using Shared.Models;
using System;

namespace Shared.Web.App
{
    public class OnPremOrganisationFactory : IOnPremOrganisationFactory
    {
        private static readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();

        public OnPremOrganisationFactory(IConnectionStringProvider connectionStringProvider, IOrganisationSettingValueProvider settingValueProvider)
        {
            ConnectionStringProvider = connectionStringProvider;
            SettingValueProvider = settingValueProvider;
        }

        private IOrganisationSettingValueProvider SettingValueProvider { get; }
        private IConnectionStringProvider ConnectionStringProvider { get; }

        public IOrganisation GetOrganisation()
        {
            return new OnPremOrganisation(GetOrganisationIDForOnPremise(), (IConnectionStrings)ConnectionStringProvider);
        }

        private OrganisationID GetOrganisationIDForOnPremise()
        {
            var value = SettingValueProvider.GetValue("InstanceUUID");
            if (string.IsNullOrEmpty(value))
            {
                return OrganisationID.NONE;
            }
            // Any format Guid.TryParse accepts is taken, with or without braces or hyphens; text
            // such as "abc" falls through to the error log.
            if (Guid.TryParse(value, out var instanceUUID))
            {
                return OrganisationID.Create(instanceUUID);
            }
            Logger.Error("Unable to parse InstanceUUID setting value {settingValue} as a GUID", value);
            return OrganisationID.NONE;
        }
    }
}
