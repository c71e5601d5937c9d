/*
 * Runs a query description against one database on behalf of a validated user and wraps the
 * outcome, success or failure, in a query execution result. The constructors resolve the database
 * and the querying user entity up front. The Result property then runs either the tabular path or
 * the map path once, on first read, and keeps that outcome. Both paths check that the database is
 * ready, call the subclass hook for extra checks and resolve the run-as user before touching data.
 * Any exception on the way becomes a failed result carrying sanitised messages, while subclasses
 * choose caching, logging, the incoming run-as name and optional dashboard link details.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Web.Mvc;
using Dorlavex.Cache;
using Dorlavex.Controllers;
using Dorlavex.Database.Metadata;
using Dorlavex.Loggers;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Models;
using Dorlavex.Models.Master;
using User = Dorlavex.Models.Master.User;
using Dorlavex.Models.ProcessedQueryResult;
using Dorlavex.Models.QueryExecution;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;
using Dorlavex.Query.QueryProcessing.SortColumn;
using Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions;
using Dorlavex.Query.QueryProcessing.SortColumn.ColumnMatching;
using Shared.DateTimeProvider;
using Shared.Extensions;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

namespace Dorlavex.Models
{
    public abstract class AbstractQueryHandler
    {
        #region Public Classes

        /// <summary>
        /// Map marker returned by the map path, holding coordinates rounded to six decimals, the
        /// row label and an HTML info-window description. When exactly one value column exists it
        /// also carries that value, as text in Value and as a number in RawValue.
        /// </summary>
        public class Point
        {
            #region Public Properties

            public string Description { get; set; }

            public string Label { get; set; }

            public decimal Latitude { get; set; }

            public decimal Longitude { get; set; }

            public decimal? RawValue { get; set; }

            public string Value { get; set; }

            #endregion Public Properties
        }
        #endregion Public Classes

        #region Private Fields

        /// <summary>
        /// Holds the first computed outcome of Result and stays null until Result is read.
        /// </summary>
        private QueryExecutionResult _result;

        #endregion Private Fields

        #region Private Properties

        private SortColumnDescriptionService SortColumnDescriptionService { get; } =
            new SortColumnDescriptionService(new DescriptorFactory());

        private SortColumnIndexService SortColumnIndexService { get; } =
            new SortColumnIndexService(new ColumnDescriptionCollectionMatcher());

        #endregion Private Properties

        #region Protected Constructors

        /// <summary>
        /// Throws ArgumentNullException for a null context, query description, master context or
        /// database ID, while the URL helper and table request may be null. The database and
        /// querying user are looked up here, so a failing user lookup throws at construction rather
        /// than on Result.
        /// </summary>
        protected AbstractQueryHandler(
            AppContext appContext, 
            DorlavexMaster dorlavexMaster, 
            UrlHelper urlHelper, 
            QueryXml queryXml, 
            int? databaseID, 
            TableRequest tableRequest = null, 
            bool includeRawValues = false)
        {
            AppContext = appContext ?? throw new ArgumentNullException("appContext");
            QueryXml = queryXml ?? throw new ArgumentNullException("queryXml");
            DorlavexMaster = dorlavexMaster ?? throw new ArgumentNullException("dorlavexMaster");
            UrlHelper = urlHelper;
            IncludeRawValues = includeRawValues;
            TableRequest = tableRequest;

            if (!databaseID.HasValue)
                throw new ArgumentNullException("databaseID");

            SetupDatabaseAndUserEntity(databaseID.Value);
        }

        /// <summary>
        /// Takes the context, master context and URL helper straight from the controller without
        /// null checks, then validates the query description and database ID and resolves the
        /// database and user the same way as the other constructor.
        /// </summary>
        protected AbstractQueryHandler(
            QueryController queryController, 
            QueryXml queryXml, 
            int? databaseID, 
            TableRequest tableRequest = null, 
            bool includeRawValues = false)
        {
            AppContext = queryController.AppContext;
            QueryXml = queryXml ?? throw new ArgumentNullException("queryXml");
            DorlavexMaster = queryController.master;
            UrlHelper = queryController.Url;
            IncludeRawValues = includeRawValues;
            TableRequest = tableRequest;

            if (!databaseID.HasValue)
                throw new ArgumentNullException("databaseID");

            SetupDatabaseAndUserEntity(databaseID.Value);
        }

        #endregion Protected Constructors

        #region Public Properties

        public DorlavexMaster DorlavexMaster { get; }

        public QueryXml QueryXml { get; }

        /// <summary>
        /// Runs the query lazily on first read: map charts go through the geocoding path and
        /// everything else through the tabular path. Failures also come back as a non-null result,
        /// so a failed run is kept too and later reads return it without retrying.
        /// </summary>
        public QueryExecutionResult Result
        {
            get
            {
                if (_result == null)
                {
                    _result = QueryXml.IsMapChart() ? QueryMapData() : QueryData();
                }

                return _result;
            }
        }

        public TableRequest TableRequest { get; }

        #endregion Public Properties

        #region Protected Properties

        protected abstract CachePolicy CachePolicy { get; }

        /// <summary>
        /// Passed into the table conversion request and null by default.
        /// </summary>
        protected virtual int? DashboardLinkID => null;

        protected virtual string DashboardLinkName => null;

        /// <summary>
        /// Username the query should run as; null or whitespace falls back to the querying user
        /// entity's own username in ValidateAndGetRunAsUser.
        /// </summary>
        protected abstract string IncomingRunAsUsername { get; }

        /// <summary>
        /// User whose ID matches the current user's QueryAsUser, set once during construction. The
        /// map path logs under this ID, and it is the default run-as identity.
        /// </summary>
        protected User QueryUserEntity { get; private set; }

        /// <summary>
        /// Read only on the tabular path, where true records database activity for each run.
        /// </summary>
        protected abstract bool ShouldLogDatabaseActivity { get; }

        /// <summary>
        /// Combined with a check for a signed-in user to decide whether the fetch logs the query.
        /// </summary>
        protected abstract bool ShouldLogQuery { get; }

        #endregion Protected Properties

        #region Private Properties

        private Master.Database Database { get; set; }

        private AppContext AppContext { get; }

        /// <summary>
        /// When true, the table conversion also fills raw values.
        /// </summary>
        private bool IncludeRawValues { get; }

        private UrlHelper UrlHelper { get; }

        #endregion Private Properties

        #region Protected Methods

        /// <summary>
        /// Hook run after the database readiness check and before run-as validation on both paths.
        /// Throwing here stops the query, which then comes back as a failed result.
        /// </summary>
        protected virtual void HandlerSpecificChecks()
        { }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Switches gauge and summary charts in share format to actual values, so Kind Chart,
        /// Format Share and Type Gauge ends with Format Actual. It changes the QueryXml object in
        /// place, so the caller's instance sees the new format too, and only the tabular path calls
        /// it.
        /// </summary>
        private void AdjustQueryForGaugeOrSummaryChartQuery()
        {
            if (QueryXml.View.Kind != "Chart")
                return;
            if (QueryXml.View.Format != "Share")
                return;
            if (QueryXml.Chart.Type != "Gauge" && QueryXml.Chart.Type != "Summary")
                return;

            QueryXml.View.Format = "Actual";
        }

        private void CheckDatabaseAvailable()
        {
            if (!DorlavexMaster.DatabaseIsReady(Database))
            {
                throw new Exception(Language.DatabaseIsUnavailable);
            }
        }

        /// <summary>
        /// Logs the error with the current user's display name (null when no user is signed in) and
        /// the query as JSON. It then builds a failed result holding the sanitised exception
        /// message and the inner exception's message, or an empty string when there is none.
        /// </summary>
        private QueryExecutionResult HandleQueryExecutionExceptionAndGetResult(Exception receivedException, QueryEngine queryEngine)
        {
            DorlavexMaster.LogQEError(
                DorlavexMaster.User?.DisplayName,
                "Exception",
                receivedException,
                QueryXml.ToJsonString());

            return QueryExecutionResult.Failed(new Dictionary<string, string>
            {
                { "Exception", receivedException.GetSanitisedMessage() },
                { "InnerException", receivedException.InnerException != null ? receivedException.InnerException.GetSanitisedMessage() : "" }
            }, queryEngine);
        }

        /// <summary>
        /// Tabular path: runs the checks, resolves the run-as user, fetches the query result under
        /// the subclass cache policy, optionally logs database activity, then converts the result
        /// into a table. The engine starts as Classic so that an exception thrown before the fetch
        /// still reports an engine, and after the fetch it takes the engine the fetch reported.
        /// </summary>
        private QueryExecutionResult QueryData()
        {
            var queryEngine = QueryEngine.Classic;

            try
            {
                CheckDatabaseAvailable();
                HandlerSpecificChecks();

                var validatedUser = ValidateAndGetRunAsUser();
                // Runs before the fetch, which receives this same QueryXml object.
                AdjustQueryForGaugeOrSummaryChartQuery();

                var columnDescriptions = new List<ColumnDescription>();

                var getQueryResult = new GetQueryResult(AppContext, DorlavexMaster);
                // The query is logged only when a user is signed in and the subclass allows it.
                var getQueryResultResult = getQueryResult.Handle(
                    new GetQueryResult.Query
                    {
                        CachePolicy = CachePolicy,
                        DatabaseID = Database.ID,
                        DatabaseName = Database.Name,
                        DoLog = DorlavexMaster.User != null && ShouldLogQuery,
                        QueryXml = QueryXml,
                        RunAsUser = validatedUser
                    });

                if (columnDescriptions.Count > 0)
                {
                    getQueryResultResult.QueryResult.ColumnDescriptions = columnDescriptions;
                }

                queryEngine = getQueryResultResult.QueryEngine;

                if (ShouldLogDatabaseActivity)
                {
                    AppContext.Master.LogActivity.LogDatabaseActivity(Database.ID);
                }

                // Gathers everything the table conversion needs, including the subclass dashboard
                // link and the raw-value flag.
                var request = new TableResultRequest(AppContext)
                {
                    Master = DorlavexMaster,
                    QueryXml = QueryXml,
                    QueryResult = getQueryResultResult.QueryResult,
                    TableRequest = TableRequest,
                    DashboardLinkID = DashboardLinkID,
                    DashboardLinkName = DashboardLinkName,
                    Database = Database,
                    PopulateRawValues = IncludeRawValues,
                    UrlHelper = UrlHelper
                };

                var table = ConvertQueryResultToTableResult.ForQueryResult(request);
                return QueryExecutionResult.Success(table, getQueryResultResult.QueryEngine);
            }
            catch (Exception exception)
            {
                return HandleQueryExecutionExceptionAndGetResult(exception, queryEngine);
            }
        }

        /// <summary>
        /// Map path: logs the query and updates database usage first, so both happen even when the
        /// readiness, handler or run-as checks that follow fail. It then geocodes up to a per-query
        /// limit, turns each located row into a Point and counts rows without coordinates. It
        /// returns the points, that count and a limit indicator as a tuple, always reporting the
        /// Classic engine.
        /// </summary>
        private QueryExecutionResult QueryMapData()
        {
            try
            {
                QueryLogger.Log(Database.ID, QueryUserEntity.ID, TableRequest, QueryXml);
                new DatabaseUsageProvider(AppContext.Master.Databases, StandardDateTimeProvider.INSTANCE).UpdateDatabaseUsage(Database.ID);

                CheckDatabaseAvailable();
                HandlerSpecificChecks();

                var validatedUser = ValidateAndGetRunAsUser();
                var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(Database.Name);
                var points = new List<object>();
                var locationsNotFoundCount = 0;

                // Snapshot of the geocode cache size before geocoding; the difference afterwards
                // is how many new locations this run cached.
                var cachedLocationsCounter = DorlavexMaster.GeoCaches.Count();

                // Reads the per-query geocoding limit from the master setting, falling back to the
                // default constant when the setting is absent; for example, a setting of "50"
                // gives 50. A value that is not an integer makes int.Parse throw, which becomes a
                // failed result.
                var geoCacheLimit = DorlavexMaster["geoCacheLimit"] == null
                    ? (int?) null
                    : int.Parse(DorlavexMaster["geoCacheLimit"]);

                if (!geoCacheLimit.HasValue)
                    geoCacheLimit = Dorlavex.Constants.Mapping.DEFAULT_PER_QUERY_GEOCODE_REQUEST_LIMIT;

                var geocodeResult =
                            AppContext.Master.Query.Geocode(
                                QueryXml, 
                                Database.ID, 
                                geoCacheLimit.Value, 
                                false, 
                                validatedUser.ID, 
                                databaseMetadata);

                // For example, 1200 cached entries before and 1250 after gives 50 newly cached
                // locations.
                cachedLocationsCounter = DorlavexMaster.GeoCaches.Count() - cachedLocationsCounter;

                foreach (DataRow result in geocodeResult.Rows)
                {
                    // Columns 0 to 3 are label, description, latitude and longitude, and any
                    // further columns are values. A row counts as located when both coordinates
                    // are non-empty.
                    if (result[2].ToString() != "" && result[3].ToString() != "")
                    {
                        // Builds the info-window HTML, HTML-encoding every row value and column
                        // name before it goes in. The label is shown in bold, the description
                        // below it, then one line per value column.
                        var description =
                            "<div id='infoWindow' style='display:block; min-width: auto; min-height: auto; width: auto; height: auto; padding: 5px;line-height: normal; white-space: nowrap; overflow: visible;'>";
                        description += "<p><strong>" + WebUtility.HtmlEncode(result[0].ToString()) + "</strong></p>";
                        description += "<p>" + WebUtility.HtmlEncode(result[1].ToString()) + "</p>";

                        for (var i = 4; i < geocodeResult.Columns.Count; i++)
                        {
                            description += "<p><b>" + WebUtility.HtmlEncode(geocodeResult.Columns[i].ColumnName) + "</b> " + WebUtility.HtmlEncode(result[i].ToString()) + "</p>";
                        }
                        description += "</div>";

                        var valueToUse = string.Empty;
                        decimal? rawValueToUse = null;

                        // Value and RawValue are set only when there is exactly one value column,
                        // and with none or several they stay empty and null. The raw number is
                        // rounded to six decimals through the n6 format, so 3.14159265 becomes
                        // 3.141593.
                        if (geocodeResult.Columns.Count == 5)
                        {
                            rawValueToUse = decimal.Parse(Convert.ToDouble(result[4]).ToString("n6"));
                            valueToUse = result[4].ToString();
                        }

                        // Coordinates are rounded the same way, so a latitude of 51.50745678
                        // becomes 51.507457.
                        var point = new Point
                        {
                            Label = result[0].ToString(),
                            Latitude = decimal.Parse(Convert.ToDouble(result[2]).ToString("n6")),
                            Longitude = decimal.Parse(Convert.ToDouble(result[3]).ToString("n6")),
                            Value = valueToUse,
                            RawValue = rawValueToUse,
                            Description = description
                        };

                        points.Add(point);
                    }
                    else
                    {
                        locationsNotFoundCount++;
                    }
                }

                // Keeps the count of newly cached locations only when it equals the limit, so a
                // non-zero value means this run cached exactly as many as the limit allows. For
                // example, a limit of 50 with 50 new entries gives 50, and with 12 new entries
                // gives 0.
                var actualRecordLimitReached = cachedLocationsCounter;
                if (actualRecordLimitReached != geoCacheLimit)
                    actualRecordLimitReached = 0;

                return QueryExecutionResult.Success((points, locationsNotFoundCount, actualRecordLimitReached), QueryEngine.Classic);
            }
            catch (Exception exception)
            {
                return HandleQueryExecutionExceptionAndGetResult(exception, QueryEngine.Classic);
            }
        }

        /// <summary>
        /// Users.Single throws unless exactly one user has the current user's QueryAsUser ID, so
        /// construction fails in that case.
        /// </summary>
        private void SetupDatabaseAndUserEntity(int databaseID)
        {
            Database = DorlavexMaster.Databases.Find(databaseID);
            QueryUserEntity = DorlavexMaster.Users.Single(u => u.ID == AppContext.Master.User.QueryAsUser.ID);
        }

        /// <summary>
        /// Takes the run-as name from the subclass, or the querying user's username when none is
        /// given. It matches that name against all users case-insensitively and ignoring
        /// surrounding spaces, so " Alice " matches "alice". It throws when no user matches
        /// (SingleOrDefault also throws if several do) or when the database does not authorise the
        /// matched user.
        /// </summary>
        private User ValidateAndGetRunAsUser()
        {
            var runAs = IncomingRunAsUsername;
            if (string.IsNullOrWhiteSpace(runAs))
            {
                runAs = QueryUserEntity.Username.Trim();
            }

            var loweredUsernameToQueryAs = runAs.Trim().ToLower();

            var validatedUser = DorlavexMaster.Users
                                      .SingleOrDefault(
                                          u => u.Username.Trim().ToLower() == loweredUsernameToQueryAs);

            if (validatedUser == null)
            {
                throw new Exception(Language.RunAsUserDoesNotExist);
            }

            if (!Database.IsAuthorised(validatedUser))
            {
                throw new Exception(Language.YouAreNotAuthorisedToViewThisDatabase);
            }

            return validatedUser;
        }

        #endregion Private Methods
    }
}
