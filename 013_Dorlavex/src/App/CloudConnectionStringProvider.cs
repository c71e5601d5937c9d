/*
 * Supplies the connection strings for a cloud instance. CRM, master, rebates and sync strings are
 * delegated to the organisation's IConnectionStrings given at construction. Hangfire and SignalR
 * strings are read from web.config and get a fixed application name.
 */
using System.Web.Configuration;
using Dorlavex.Identity;
using Shared;
using Shared.App;
using Shared.Sql;
using Dorlavex.App;

namespace Dorlavex.App
{
    public class CloudConnectionStringProvider : IConnectionStringProvider
    {
        public CloudConnectionStringProvider(IConnectionStrings organisationConnStrings)
        {
            Organisation = organisationConnStrings;
        }

        public string CRMConnectionString => Organisation.CRMConnectionString;

        public string HangfireConnectionString
        {
            get {
                // Read from web.config on every get and never cached. A missing "Hangfire" entry
                // gives null here instead of throwing, and that null is what ChangeApplicationName
                // receives.
                var hangfireConnectionString = WebConfigurationManager.ConnectionStrings["Hangfire"]?.ConnectionString;

                // The application name in the string is replaced with "Dorlavex_Hangfire",
                // whatever the config entry set.
                return Shared.Sql.Utilities.ChangeApplicationName(hangfireConnectionString, "Dorlavex_Hangfire");
            }
        }

        public string MasterConnectionString => Organisation?.MasterConnectionString;

        private IConnectionStrings Organisation { get; }

        public string RebatesConnectionString => Organisation.RebatesConnectionString;

        public string SignalRConnectionString
        {
            get
            {
                var signalRConnectionString = WebConfigurationManager.ConnectionStrings["SignalR"]?.ConnectionString;

                return Shared.Sql.Utilities.ChangeApplicationName(signalRConnectionString, "Dorlavex_SignalR");
            }
        }

        public string SyncConnectionString => Organisation.SyncConnectionString;
    }
}
