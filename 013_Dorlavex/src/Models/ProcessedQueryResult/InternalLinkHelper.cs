/*
 * Resolves internal link values from result cells into application URLs, caching each result per
 * link value for the life of the instance. The prefix picks the format. dorlavex: links name a
 * database and carry query, token and extra query-string parts. database:, favourite: and
 * dashboard: links give a name or a numeric ID and may add a query string. Name-to-ID lookups are
 * supplied by the caller as delegates.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Dorlavex.Master.Helpers.Settings;
using Dorlavex.Models.Master;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links;

namespace Dorlavex.Models.ProcessedQueryResult
{
    public class InternalLinkHelper : IInternalLinkHelper
    {
        public InternalLinkHelper(UrlHelper urlHelper, Func<string, int> getDatabaseIDByName, Func<string, int> getDatabaseIDByTitle, Func<string, int> getFavouriteIDByName, Func<string, int> getDashboardIDByName)
        {
            this.UrlHelper = urlHelper;

            this.GetDatabaseIDByName = getDatabaseIDByName;
            GetDatabaseIDByTitle = getDatabaseIDByTitle;
            this.GetFavouriteIDByName = getFavouriteIDByName;
            this.GetDashboardIDByName = getDashboardIDByName;

            // The cache belongs to this instance and is never cleared, so a link value keeps its
            // first resolved URL for the helper's lifetime.
            this.CachedInternalLinkUrls = new Dictionary<string, string>();
        }

        private Dictionary<string, string> CachedInternalLinkUrls { get; }
        private Func<string, int> GetDashboardIDByName { get; }
        private Func<string, int> GetDatabaseIDByName { get; }
        private Func<string, int> GetDatabaseIDByTitle { get; }
        private Func<string, int> GetFavouriteIDByName { get; }
        private UrlHelper UrlHelper { get; }

        /// <summary>
        /// Successes and failures are both cached. Any exception during resolution, such as a
        /// failed lookup or too few pipe-separated parts, leaves the URL empty, as does an
        /// unrecognised prefix. A null linkValue throws from the dictionary before the try block.
        /// </summary>
        public string GetInternalLinkUrl(string linkValue)
        {
            if (!this.CachedInternalLinkUrls.ContainsKey(linkValue))
            {
                string value = "";
                try
                {
                    if (linkValue.StartsWith("dorlavex:"))
                    {
                        // Needs at least four pipe-separated parts: database name, query, token,
                        // and a trailing query string appended after "&".
                        var linkSplit = SplitLinkValue(linkValue, "dorlavex:");
                        // Adds the Dorlavex_ prefix only when the name does not already carry it.
                        string dbName = linkSplit[0].StartsWith("Dorlavex_") ? linkSplit[0] : "Dorlavex_" + linkSplit[0];
                        int databaseID = this.GetDatabaseIDByName(dbName);

                        value = UrlHelper.Action("Database", "Query", new { area = "", databaseID, query = linkSplit[1], token = linkSplit[2] }) + "&" + linkSplit[3];
                    }
                    else if (linkValue.StartsWith("database:"))
                    {
                        value = BuildRouteString(SplitLinkValue(linkValue, "database:"), GetDatabaseIDByTitle, "Query", "Database");
                    }
                    else if (linkValue.StartsWith("favourite:"))
                    {
                        value = BuildRouteString(SplitLinkValue(linkValue, "favourite:"), GetFavouriteIDByName, "Query", "Favourite");
                    }
                    else if (linkValue.StartsWith("dashboard:"))
                    {
                        value = BuildRouteString(SplitLinkValue(linkValue, "dashboard:"), GetDashboardIDByName, "Dashboard", "Index");
                    }
                }
                catch (Exception)
                {
                }

                this.CachedInternalLinkUrls.Add(linkValue, value);
            }

            return CachedInternalLinkUrls[linkValue];
        }

        private static string[] SplitLinkValue(string linkValue, string prefix)
        {
            return linkValue.Replace(prefix, "").Split(new[] { '|' });
        }

        /// <summary>
        /// A numeric first part is used as the ID directly; any other text goes through the lookup.
        /// For example, "dashboard:12|tab=2" gives the Index URL for id 12 followed by "?tab=2",
        /// while "dashboard:Sales" looks up the ID for Sales. The suffix is used only when there
        /// are exactly two parts and it is not blank.
        /// </summary>
        private string BuildRouteString(string[] linkSplit, Func<string, int> getID, string controllerName, string actionName)
        {
            int ID;
            if (!int.TryParse(linkSplit[0], out ID))
            {
                ID = getID(linkSplit[0]);
            }
            string url = UrlHelper.Action(actionName, controllerName, new { area = "", id = ID });
            string ending = linkSplit.Length == 2 ? linkSplit[1] : "";
            string urlEnding = string.IsNullOrWhiteSpace(ending) ? "" : "?" + ending;
            return url + urlEnding;
        }
    }
}
