using Amazon.SecurityToken;
using Dorlavex.Cloud;
using Dorlavex.Cloud.Contexts;
using Dorlavex.Cloud.Models;
using Dorlavex.Database;
using Shared;
using Shared.Cache;
using Dorlavex.Sync.Server;
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Configuration;

namespace Dorlavex.Models.Master
{
    /// <summary>
    /// General cloud utilities. Central controller available anywhere in the system.
    /// Includes (where resources allow): Organisation lookup
    /// </summary>
    public static class Cloudy
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        // An encapsulated relationship between Models.Master.Cloudy and IsCloudy here.
        // It is worth examining opportunities to reduce or replace use of Models.Master.Cloudy
        // IsCloudy would be preferable in all cases.
        [Obsolete("Inject IIsCloudy instead")]
        public static bool Is => new IsCloudy().Is;

        /// <summary>
        /// Throws if the "DorlavexCloud" connection string is not configured.
        /// </summary>
        public static string SqlConnectionString {
            get { return WebConfigurationManager.ConnectionStrings["DorlavexCloud"].ConnectionString; }
        }

        /// <summary>
        /// The cache is scoped to the session, so this only clears the entry for the current
        /// session.
        /// </summary>
        public static void ClearCachedOrganisation(string subdomain) {
            var sessionID = HttpContext.Current?.Session?.SessionID;
            if (sessionID != null) {
                var cacheKey = OrganisationCacheKey(subdomain);
                InProcCache.TryRemove(sessionID, "Cloudy", cacheKey);
            }
        }

        public static CloudContext GetCloudContext() {
            return new CloudContext(SqlConnectionString);
        }

        [Obsolete("Inject ICloudOrganisationProvider or IOrganisationProvider")]
        public static Organisation GetOrganisation(string subdomain, bool useCache = true) {
            if (subdomain == null) {
                return null;
            }

            try {
                var sessionID = HttpContext.Current?.Session?.SessionID;
                if (useCache && sessionID != null) {
                    // If this request uses the cache:
                    var cacheKey = OrganisationCacheKey(subdomain);

                    if (!InProcCache.TryGetAs<Organisation>(sessionID, "Cloudy", cacheKey, out var value)) {
                        // Cached value not found, fetch new and cache it
                        value = FetchOrganisation(subdomain);
                        // Null results are cached too, so a missing organisation is not fetched
                        // again within this session.
                        InProcCache.Set(sessionID, "Cloudy", cacheKey, value);
                    }

                    return value;
                }

                return FetchOrganisation(subdomain);
            }
            catch (Exception) {
                // This will trigger for domains that have never connected before
                return null;
            }
        }

        public static SqlConnection GetSqlConnection() {
            return new SqlConnection(SqlConnectionString);
        }

        /// <summary>
        /// Opens and then closes a connection; any failure counts as not connected.
        /// </summary>
        public static bool IsConnected() {
            try {
                using (var con = GetSqlConnection()) {
                    con.Open();
                    return true;
                }
            }
            catch (Exception) {
                return false;
            }
        }

        public static bool IsLockedCloudOrg(string subdomain) {
            // Short-circuits before the lookup when not cloudy. Bypasses the cache so the lock
            // state is always fetched fresh.
            return Is && !string.IsNullOrWhiteSpace(subdomain) && GetOrganisation(subdomain, false)?.IsLocked == true;
        }

        /// <summary>
        /// Log in the cloud, and in Logger.
        /// </summary>
        public static void LogException(Exception exception, string subdomain = null, string component = null, string detail = null) {
            Logger.Error(exception);

            try {
                using (var context = new CloudContext(SqlConnectionString)) {
                    context.LogException(exception, detail, component, subdomain);
                }
            }
            catch (Exception) {
                // There may be a problem with the cloud, or it may not exist. Don't do anything about it.
            }
        }

        private static Organisation FetchOrganisation(string subdomain) {
            using (var ctx = new CloudContext(SqlConnectionString)) {
                return ctx.Organisations.GetBySubdomain(subdomain);
            }
        }

        private static string OrganisationCacheKey(string subdomain) {
            return "__obsoleteCache__organisation-" + subdomain;
        }
    }
}
