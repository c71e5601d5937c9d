/*
 * Provides a cached summary value and a traffic-light status for one user's alert favourite.
 * GetCachedAlertInfo looks up the cache row for the user and favourite and returns it while it is
 * newer than the database's last build. Otherwise it reruns the favourite's query and stores the
 * new value. A refresh first passes the favourite's query XML through QueryUpdater, then executes
 * it and converts the result to a table. From the table it takes either a row count or the first
 * summary column, formats it, rates it against the chart's colour bands and persists it.
 */
using System;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Models.Master;
using Dorlavex.Models.Master.QueryUpdating;
using AlertCache = Dorlavex.Master.Models.AlertCache;
using Favourite = Dorlavex.Models.Master.Favourite;
using Dorlavex.Models.ProcessedQueryResult;
using Dorlavex.QueryModels;
using Dorlavex.Query.ExecutionHelper;
using Dorlavex.SharedModels;

namespace Dorlavex.Models
{
    public class AlertCacheManager
    {
        public enum CacheUpdateOptions
        {
            UPDATE_IF_REQUIRED,
            FORCE
        }

        /// <summary>
        /// Rejects a favourite that is not an alert before any field is assigned, so every instance
        /// refers to an alert.
        /// </summary>
        public AlertCacheManager(AppContext appContext, DorlavexMaster master, Favourite favourite, IAlertCacheContext alertCaches, IAuthorisationRequestor applicationUser)
        {
            if (!favourite.QueryXml.IsAlert())
                throw new ArgumentException("Provided favourite is not an alert.", nameof(favourite));

            AppContext = appContext;
            Master = master;
            Favourite = favourite;
            AlertCaches = alertCaches;
            ApplicationUser = applicationUser;
        }

        private Favourite Favourite { get; }
        private IAlertCacheContext AlertCaches { get; }
        private IAuthorisationRequestor ApplicationUser { get; }
        private DorlavexMaster Master { get; }
        private AppContext AppContext { get; }

        public AlertCache GetCachedAlertInfo(CacheUpdateOptions updateOption = CacheUpdateOptions.UPDATE_IF_REQUIRED)
        {
            try
            {
                var alertCache = AlertCaches.FindByUserFavourite(ApplicationUser.ID, Favourite.ID);

                // FORCE skips the freshness check but still reuses the existing row, so the
                // refresh updates that row instead of creating a duplicate.
                if (updateOption != CacheUpdateOptions.FORCE && IsCacheCurrent(alertCache)) return alertCache;

                if (alertCache == null)
                    alertCache = new AlertCache
                    {
                        FavouriteID = Favourite.ID,
                        UserID = ApplicationUser.ID
                    };

                UpdateAndPersistCache(alertCache);

                return alertCache;
            }
            catch (Exception ex)
            {
                // A failure inside UpdateAndPersistCache has already been logged and wrapped once,
                // so it is logged again here and wrapped a second time.
                Master.LogException(Master.User.Username, "ALERTCACHE", ex);
                throw new Exception($"Could not get cached alert info for favourite with ID: {Favourite.ID}", ex);
            }
        }

        /// <summary>
        /// Bands are inclusive and are tested in the order Red, Yellow, Green, so the first match
        /// wins. With Red 0–10 and Yellow 10–20, a value of 10 rates Red. A band whose bounds do
        /// not both parse as doubles is skipped, and a value outside every band gives "None".
        /// </summary>
        private static string CalculateStatus(QueryXml queryXml, double value)
        {
            double resultDouble;

            if (double.TryParse(queryXml.Chart.Options["RedFrom"], out resultDouble) &&
                double.TryParse(queryXml.Chart.Options["RedTo"], out var resultDouble2) &&
                (resultDouble <= value) && (value <= resultDouble2))
                return "Red";
            if (double.TryParse(queryXml.Chart.Options["YellowFrom"], out resultDouble) &&
                double.TryParse(queryXml.Chart.Options["YellowTo"], out resultDouble2) &&
                resultDouble <= value && value <= resultDouble2)
                return "Yellow";
            if (double.TryParse(queryXml.Chart.Options["GreenFrom"], out resultDouble) &&
                double.TryParse(queryXml.Chart.Options["GreenTo"], out resultDouble2) &&
                resultDouble <= value && value <= resultDouble2)
                return "Green";
            return "None";
        }

        private bool IsCacheCurrent(AlertCache cache)
        {
            if (cache == null)
                return false;

            var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(Favourite.Database.Name);
            var lastLycaUpdate = cache.Moment;
            // A missing LastBuilt makes every cache stale, so each call then refreshes. Otherwise
            // the cache is current only when its Moment is strictly later than the last build.
            return databaseMetadata.LastBuilt != null && lastLycaUpdate > databaseMetadata.LastBuilt.Value;
        }

        private SummaryResult SummaryFromQuery(QueryXml queryXml)
        {
            var prefix = queryXml.Chart.Options["Prefix"];
            var suffix = queryXml.Chart.Options["Suffix"];
            var result = SummaryFromQuery_NoPrefixOrSuffix(queryXml);

            // For example, a prefix of "$", a formatted value of "1,200" and an empty suffix give
            // "$1,200".
            result.FormattedValue = prefix + result.FormattedValue + suffix;

            return result;
        }

        private SummaryResult SummaryFromQuery_NoPrefixOrSuffix(QueryXml queryXml)
        {
            var result = new SummaryResult();
            var mode = queryXml.View.Mode;
            var summary = queryXml.Chart.Options["Summary"];
            // Transaction and Search views, Custom views with more than one column, and
            // Matrix-style views whose Summary option is "Count" are rated by their row count. All
            // other views are rated by the first summary column.
            var isCountOnlyQuery = (queryXml.View.Mode == "Transaction" || queryXml.View.Mode == "Search" || (queryXml.View.Mode == "Custom" && queryXml.Columns.Count > 1)) || ((queryXml.View.Mode == "Matrix" || queryXml.View.Mode == "MatrixShare" || queryXml.View.Mode == "MatrixVariance") && (summary == "Count"));
            // Mutates the passed query XML, so the query executed below returns summary rows only
            // when a summary value is needed.
            queryXml.View.Summary = !isCountOnlyQuery;

            var query = new DatabaseQuery(AppContext.Master.Query.QueryService, queryXml, Favourite.Database.ID, AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(Favourite.Database.Name));
            query.Process(Master.Timeout);
            var tableResult = ConvertQueryResultToTableResult.ForQueryResult(new TableResultRequest(AppContext)
            {
                Master = Master,
                QueryXml = queryXml,
                QueryResult = query.Result,
                Database = Favourite.Database,
                PopulateRawValues = false
            });

            if (isCountOnlyQuery)
            {
                var value = tableResult.TotalRowCount;

                // The row count is shown as a plain integer, so 42 becomes "42", and the same
                // number is rated against the bands.
                return new SummaryResult { FormattedValue = value.ToString("D"), Value = value, Status = CalculateStatus(queryXml, value) };
            }

            var streams = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(Favourite.Database.Name).Streams;
            var expectedSummaryColumnPrefix = Favourite.GetColumnNamePrefix(tableResult, queryXml, streams);

            // Ordinal prefix matching selects the leftmost column whose name begins with the
            // prefix computed from the table, query and streams.
            var firstSummaryColumn = tableResult.Columns.FirstOrDefault(c => c.Name.StartsWith(expectedSummaryColumnPrefix, StringComparison.Ordinal));

            tableResult.Columns.IndexOf(firstSummaryColumn);
            // The summary value is read from the first header row, using the column's ID as the
            // key into that row's raw and formatted values.
            var row = tableResult.HeaderRows[0];
            result.Value = double.Parse(row.Values[firstSummaryColumn.ID]);
            result.FormattedValue = row.FormattedValues[firstSummaryColumn.ID];
            result.Status = CalculateStatus(queryXml, result.Value);

            return result;
        }

        private void UpdateAndPersistCache(AlertCache alertCache)
        {
            try
            {
                var lycaQueryXml = Favourite.QueryXml;
                var lycaDatabaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(Favourite.Database.Name);
                // Runs against the favourite's own QueryXml before the summary is computed, so the
                // query executed reflects the update.
                new QueryUpdater(AppContext.Master, lycaDatabaseMetadata, Favourite.DatabaseID).UpdateQuery(lycaQueryXml, Favourite.ModifiedOn);
                var result = SummaryFromQuery(lycaQueryXml);
                // Moment is stamped only after the query succeeds, so IsCacheCurrent compares the
                // time of the last successful refresh with the database build time.
                alertCache.Moment = DateTime.UtcNow;
                alertCache.Status = result.Status;
                // The cache stores the formatted string, including prefix and suffix, rather than
                // the numeric value.
                alertCache.Value = result.FormattedValue;
                AlertCaches.TryUpdateElseCreate(alertCache);
            }
            catch (Exception ex)
            {
                Master.LogException(Master.User.Username, "ALERTCACHE", ex);
                throw new Exception($"Could not update alert cache for favourite with ID: {Favourite.ID}", ex);
            }
        }

        /// <summary>
        /// Value is the number rated by CalculateStatus, and FormattedValue is the text persisted
        /// to the cache.
        /// </summary>
        private class SummaryResult
        {
            public string FormattedValue { get; set; }
            public string Status { get; set; }
            public double Value { get; set; }
        }
    }
}
