/*
 * Reads connection strings from web.config entries stored in Entity Framework format and unwraps
 * the inner provider string. Hangfire and SignalR have no entries of their own and reuse the
 * master string with their application name replaced.
 */
using System.Data.Entity.Core.EntityClient;
using System.Web.Configuration;
using Dorlavex.Identity;
using Shared;
using Shared.App;
using Shared.Sql;

namespace Dorlavex.App
{
    public class WebConfigConnectionStringProvider : IConnectionStringProvider
    {
        public string CRMConnectionString => GetConnectionStringFromWebConfig("DorlavexCRM");

        /// <summary>
        /// Built from the master string, so it targets the same database under the application name
        /// "Dorlavex_Hangfire".
        /// </summary>
        public string HangfireConnectionString
            => Shared.Sql.Utilities.ChangeApplicationName(MasterConnectionString, "Dorlavex_Hangfire");

        public string MasterConnectionString => GetConnectionStringFromWebConfig("DorlavexMaster");

        public string RebatesConnectionString => GetConnectionStringFromWebConfig("DorlavexRebates");

        public string SignalRConnectionString
            => Shared.Sql.Utilities.ChangeApplicationName(MasterConnectionString, "Dorlavex_SignalR");

        public string SyncConnectionString => GetConnectionStringFromWebConfig("DorlavexSync");

        private string GetConnectionStringFromWebConfig(string connectionKey)
        {
            // The entry must exist. The EntityConnectionStringBuilder parses the stored string,
            // and only its provider part, the plain SQL connection string, is kept.
            var connection =
                new EntityConnectionStringBuilder(WebConfigurationManager.ConnectionStrings[connectionKey].ConnectionString)
                    .ProviderConnectionString;

            return Sql.AlterConnectionString(connection);
        }
    }
}
