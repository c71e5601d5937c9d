using Dorlavex.Identity;
using Dorlavex.Models.Master;
using Dorlavex.Models.Sync;
using NLog;
using System;
using System.Data.Entity.Core.EntityClient;
using System.Web.Configuration;
using Shared.App;
using Shared.App.Session;

namespace Dorlavex.Hangfire
{
    /// <summary>
    /// Shared base for jobs: error logging and creation of master and sync contexts.
    /// </summary>
    public abstract class Base
    {
        protected static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// A new provider is built on every call, using the current cloud flag and the given
        /// subdomain.
        /// </summary>
        private static IConnectionStringProvider CreateConnectionStringProvider(string subdomain) =>
           AppContext.CreateDefaultConnectionStringProvider(Cloudy.Is, subdomain);

        /// <summary>
        /// Registers an exception to the phoca master log and NLog
        /// </summary>
        /// <param name="exception">The exception to log</param>
        /// <param name="masterSqlConnectionString">Connection string to the master database</param>
        /// <param name="logUsingNLog">If true, logs to NLog</param>
        internal static void LogException(Exception exception, string component, string masterSqlConnectionString, bool logUsingNLog = true)
        {
            // NLog is written first, so the exception is still recorded if the master write below
            // throws.
            if (logUsingNLog)
                Logger.Error(exception);
            // A separate short-lived context is used, so logging does not depend on the caller's
            // context state.
            using (var master = GetDorlavexMaster(masterSqlConnectionString))
                master.LogException("hangfire", component, exception);
        }

        [Obsolete("Use IJobHelper.GetHangfireOrganisation as a DI friendly alternative.")]
        internal static string GetMasterConnectionString(string subdomain) =>
            CreateConnectionStringProvider(subdomain).MasterConnectionString;


        /// <summary>
        /// Gets the phoca master model via master and sql connection strings
        /// </summary>
        /// <param name="masterSqlConnectionString">Connection string to the master database</param>
        /// <returns>Returns the phoca master model</returns>
        [Obsolete("DorlavexMaster is obsolete. Use MasterContext and related functionality.")]
        protected static DorlavexMaster GetDorlavexMaster(string masterSqlConnectionString) =>
            new DorlavexMaster(GetDorlavexMasterEntityConnectionString(masterSqlConnectionString).ConnectionString);

        /// <summary>
        /// Gets the phoca master entity connection string via a master sql connection string
        /// </summary>
        /// <param name="masterSqlConnectionString">Connection string to the master database</param>
        /// <returns>Returns the phoca master entity connection string</returns>
        protected static EntityConnectionStringBuilder GetDorlavexMasterEntityConnectionString(string masterSqlConnectionString) =>
            new EntityConnectionStringBuilder(WebConfigurationManager.ConnectionStrings["DorlavexMaster"].ConnectionString)
                { ProviderConnectionString = masterSqlConnectionString };

        /// <summary>
        /// Gets the phoca sync model via sync sql connection strings
        /// </summary>
        /// <param name="syncSqlConnectionString">Connection string to the sync database</param>
        /// <returns>Returns the phoca sync model</returns>
        protected static DorlavexSync GetDorlavexSync(string syncSqlConnectionString = null) =>
            new DorlavexSync(GetDorlavexSyncEntityConnectionString(syncSqlConnectionString).ConnectionString);

        /// <summary>
        /// Gets the phoca sync entity connection strings via a sync sql connection string
        /// </summary>
        /// <param name="syncSqlConnectionString">Connection string to the sync database</param>
        /// <returns>Returns the phoca sync entity connection string</returns>
        protected static EntityConnectionStringBuilder GetDorlavexSyncEntityConnectionString(string syncSqlConnectionString = null)
        {
            // Metadata and provider come from the configured "DorlavexSync" entry.
            var entityConnectionString = new EntityConnectionStringBuilder(WebConfigurationManager.ConnectionStrings["DorlavexSync"].ConnectionString);
            // A null or empty argument keeps the configured default provider connection string.
            if (!string.IsNullOrEmpty(syncSqlConnectionString))
                entityConnectionString.ProviderConnectionString = syncSqlConnectionString;
            return entityConnectionString;
        }
    }
}
