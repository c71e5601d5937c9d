/*
 * Connects the master application context to the query engine's callback interfaces. It supplies
 * log destinations, connection strings, licences, feature flags, user lookup, calendar working
 * days, defined periods and database history to a QueryService that it builds on first use,
 * passing itself as both context arguments. Geocode runs a query through DatabaseQuery and
 * reshapes the main result table into label, address, latitude, longitude and numeric columns,
 * chosen by the view mode. It fills missing coordinates first from the stored geocode cache and
 * then from the Google geocoding service, saving each new result. Disposing the context disposes
 * the QueryService if one was created.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using NLog;
using Dorlavex.Database.Metadata;
using Dorlavex.FS;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Extensions;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Geocode;
using Dorlavex.Master.Repositories;
using Dorlavex.QueryModels;
using Dorlavex.Query;
using Dorlavex.Query.ExecutionHelper;
using Dorlavex.Query.Extensions;
using Dorlavex.Query.Logging;
using Dorlavex.SharedModels;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Logging.Destination;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Models;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Serves as both IQueryContext and IQueryUserContext, and owns the QueryService it creates.
    /// </summary>
    public class QueryContext : IQueryContext, IQueryUserContext, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private MasterContext MasterContext { get; }
        private IDatabaseSettingsContext DatabaseSettingsContext { get; }
        private IBaseSettingContext BaseSettingContext { get; }
        private ILogQueryContext LogQueryContext { get; }
        private ILicenceSettingContext LicenceSettingContext { get; }
        private ISystemSettingRepository SystemSettingsRepository { get; }
        private IStatementLayoutsService StatementLayoutsService { get; }
        private IFeatureFlagRepository FeatureFlagRepository { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        private IApplicationErrorLogger ApplicationErrorLogger { get; }
        private IDefinedPeriodContext DefinedPeriodContext { get; }

        /// <summary>
        /// Stays null until QueryService is first read, then is reused for the life of this context
        /// and disposed in Dispose(bool).
        /// </summary>
        private QueryService _queryService;


        public QueryContext(MasterContext masterContext,
                IDatabaseSettingsContext databaseSettingsContext,
                IBaseSettingContext baseSettingContext,
                ILogQueryContext logQueryContext,
                ILicenceSettingContext licenceSettingContext,
                ISystemSettingRepository systemSettingsRepository,
                IFeatureFlagRepository featureFlagRepository,
                IStatementLayoutsService statementLayoutsService,
                IDatabaseRepository databaseRepository,
                IApplicationErrorLogger applicationErrorLogger,
                IDefinedPeriodContext definedPeriodContext
            )
        {
            MasterContext = masterContext;
            DatabaseSettingsContext = databaseSettingsContext;
            BaseSettingContext = baseSettingContext;
            LogQueryContext = logQueryContext;
            LicenceSettingContext = licenceSettingContext;
            SystemSettingsRepository = systemSettingsRepository;
            FeatureFlagRepository = featureFlagRepository;
            StatementLayoutsService = statementLayoutsService;
            DatabaseRepository = databaseRepository;
            ApplicationErrorLogger = applicationErrorLogger;
            DefinedPeriodContext = definedPeriodContext;
        }

        public ILogDestination<ExceptionEntry> ExceptionLogDestination
        {
            // Each read builds a new destination over a new wrapper of the master SQL connection,
            // and tags entries with the current user's username.
            get { return new QueryExceptionLogDestination(new WrappedSqlConnection(MasterContext.MasterSqlConnection), MasterContext.User.Username); }
        }

        public ILogDestination<InfoEntry> InfoLogDestination
        {
            // Like ExceptionLogDestination, each read returns a new destination object rather than
            // a shared one.
            get { return new QueryRunLogDestination(MasterContext, LogQueryContext); }
        }

        public string MasterConnectionString
        {
            get { return MasterContext.GetQueryUserConnectionString(Dorlavex.Master.Connections.ConnectionDb.Master); }
        }

        public QueryService QueryService
        {
            // Built once with ??. The query flags are read from licence and feature-flag settings
            // at that moment, so later flag changes do not reach an existing service.
            get { return _queryService ?? (_queryService = new QueryService(this, this, MasterContext.LazyAuthorisationRequestor, MasterContext.StatementLayoutsService, MasterContext.FinancialStatementService, GetQueryFlags(LicenceSettingContext, FeatureFlagRepository), MasterContext.LazyRestrictions)); }
        }

        public IUserMeasureFormattingProvider UserMeasureFormattingProvider => MasterContext.UserMeasureFormatting;


        #region DorlavexRemoteQueryRunner

        /// <summary>
        /// Any deserialization failure is caught and turned into null, so callers must test for
        /// null instead of catching an exception.
        /// </summary>
        public static QueryXml ConvertFromJsonString(string queryJson)
        {
            try
            {
                return JsonConvert.DeserializeObject<QueryXml>(queryJson);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string ConvertToJsonString(QueryXml queryXML)
        {
            try
            {
                // Serialization failures are likewise swallowed, and the method returns null.
                return JsonConvert.SerializeObject(queryXML);
            }
            catch (Exception)
            {
                return null;
            }
        }
       
        public void LogQuery(IQueryRequest query, int duration, DateTime startTime)
        {
             Loggers.MasterLogger.LogQuery(MasterContext, query, duration, startTime);
        }

        public string UserOrGlobalTranCount => SystemSettingsRepository.UserOrGlobalTranCount;

        public IModules LicensedModules => LicenceSettingContext.GetLicences().Modules;

        public string GetFinancialStatementsCashFlowBankAccounts(int databaseID, int statementID)
        {
            // The setting name is the literal text joined to the statement ID by an underscore, so
            // statement 7 reads CashFlowBankAccounts_7. The ?. returns null when no setting is
            // found.
            return DatabaseSettingsContext.WithoutAuth_GetByDatabaseAndName(databaseID, $"{"CashFlowBankAccounts"}_{statementID}")?.Value;
        }

        public IEnumerable<DateTime> GetWorkingDaysForCalendar(string calendarName, DateTime start, DateTime end)
        {
            var workingCalendar = MasterContext.Calendar.GetByName(calendarName);
            // An unknown calendar name is reported as NotFoundException, not as an empty sequence.
            if (workingCalendar == null)
            {
                throw new NotFoundException("The selected calendar was not found.");
            }

            var workingDays = MasterContext.WorkingDay.GetForCalendarAndPeriodRange(workingCalendar.ID, start, end);

            // Only days whose Value is above zero count as working days. Days with zero or
            // negative values are dropped, and the filter runs when the caller enumerates the
            // result.
            return workingDays.Where(wd => wd.Value > 0).Select(d => d.Day);
        }

        public IDefinedPeriodRetriever CreateDefinedPeriodRetriever(DatabaseMetadata databaseMetadata, IQueryUser queryUser)
        {
            // The user's ID is wrapped in an IdContainer. The retriever also receives the master
            // user-database and defined-period sets plus the supplied metadata.
            return new DefinedPeriodRetriever(
                MasterContext.MasterEntities.EFUserDatabases,
                MasterContext.MasterEntities.DefinedPeriods,
                new IdContainer { ID = queryUser.ID },
                databaseMetadata,
                DefinedPeriodContext   
            );
        }

        public DataTable Geocode(QueryXml queryXml, int databaseID, int geoCacheLimit, bool? log = false, int? runAsUserID = null, DatabaseMetadata cachedDatabaseMetadata = null)
        {
            // The resolved user is needed later to look up that user's DefaultCountry setting for
            // addresses.
            IQueryUser runAsUser = GetRunAsUserOrDefault(runAsUserID);

            // Company and transaction queries, and the Market and MarketVariance modes, are
            // rejected before the query runs.
            if (queryXml.IsCompany() || queryXml.IsTransaction() || queryXml.View.Mode.EqualsOneOf("Market", "MarketVariance"))
            {
                throw new Exception("Query is invalid to geocode.");
            }

            // This changes the passed queryXml itself, so the caller sees Mode as Total after the
            // call, and the mode switch below takes its default branch.
            if (queryXml.View.Mode == "Period" || queryXml.View.Mode == "Moving")
            {
                queryXml.View.Mode = "Total";
            }

            var query = new DatabaseQuery(QueryService, queryXml, databaseID, cachedDatabaseMetadata);
            // Runs the query with the caller's log flag and run-as user. Only the Main table of
            // the result feeds the geocode table.
            query.Process(null, log, null, null, runAsUserID);
            var queryMain = query.Result.Main;
            var queryFormatting = query.Result.Formatting;

            // Every output table starts with these four columns. The switch below appends the
            // numeric columns that the row loop fills.
            var table = new DataTable();
            table.Columns.Add(new DataColumn { ColumnName = "Label", DataType = typeof(string) });
            table.Columns.Add(new DataColumn { ColumnName = "Address", DataType = typeof(string) });
            table.Columns.Add(new DataColumn { ColumnName = "Latitude", DataType = typeof(double) });
            table.Columns.Add(new DataColumn { ColumnName = "Longitude", DataType = typeof(double) });

            // i counts successful Google lookups only; cache hits do not count. It is compared
            // with geoCacheLimit and reported to the activity log at the end. Once
            // fatalExceptionOccurred is true, Google calls stop for the remaining rows, but cache
            // lookups continue.
            int i = 0;
            bool fatalExceptionOccurred = false;
            List<GeocodeException> exceptions = new List<GeocodeException>();

            var measures = queryXml.View.Measures;
            // This property list decides which result columns are treated as text properties
            // (address, label, coordinates) and which as numeric values.
            var propertyList = queryXml.View.GetPropertyListForCurrentDimension().Properties;

            //if there is Latitude then check that there is Longitude too
            if (propertyList.Any(p => p.Name.ToLower() == "latitude"))
            {
                // Together with the check below, this requires the property list to have both
                // coordinates or neither. Names are compared after ToLower, so Latitude and
                // LATITUDE match alike.
                if (!propertyList.Any(p => p.Name.ToLower() == "longitude"))
                {
                    throw new Exception("Query must have both longitude and latitude properties.");
                }
            }

            //if there is Longitude then check that there is Latitude too
            if (propertyList.Any(p => p.Name.ToLower() == "longitude"))
            {
                if (!propertyList.Any(p => p.Name.ToLower() == "latitude"))
                {
                    throw new Exception("Query must have both longitude and latitude properties.");
                }
            }

            // The mode decides which numeric columns exist in the output. The row loop below must
            // write to exactly these names.
            switch (queryXml.View.Mode)
            {
                case "Custom":
                    foreach (DataColumn column in queryMain.Columns)
                    {
                        // Only columns whose .NET type name is Double are added in Custom mode.
                        if (column.DataType.Name == "Double")
                        {
                            table.Columns.Add(new DataColumn { ColumnName = column.ColumnName, DataType = typeof(double) });
                        }
                    }
                    break;
                case "Stream":
                case "Variance":
                    //create new datatable of the results but only with matching properties for columns
                    foreach (DataColumn column in queryMain.Columns)
                    {
                        // Any column whose name contains Variance is kept, whatever its type.
                        if (column.ColumnName.Contains("Variance"))
                        {
                            table.Columns.Add(new DataColumn { ColumnName = column.ColumnName, DataType = typeof(double) });
                        }
                    }
                    break;

                case "PeriodStream":
                case "PeriodVariance":
                    //create new datatable of the results but only with matching properties for columns
                    foreach (DataColumn column in queryMain.Columns)
                    {
                        // A column needs both Variance and Total in its name. It is added under
                        // TitleWithoutGroup(), which is the name the row loop also uses when
                        // writing the value.
                        if (column.ColumnName.Contains("Variance") && column.ColumnName.Contains("Total"))
                        {
                            table.Columns.Add(new DataColumn { ColumnName = column.TitleWithoutGroup(), DataType = typeof(double) });
                        }
                    }
                    break;
                case "Matrix":
                case "MatrixVariance":
                case "MatrixShare":
                    // Every column of the main result is added as a double column.
                    foreach (DataColumn column in queryMain.Columns)
                    {
                        table.Columns.Add(new DataColumn { ColumnName = column.ColumnName, DataType = typeof(double) });
                    }
                    break;

                default:
                    // Here the columns come from the view's measure names rather than from the
                    // result table.
                    foreach (var measure in measures)
                    {
                        table.Columns.Add(new DataColumn { ColumnName = measure.Name, DataType = typeof(double) });
                    }
                    break;
            }

            // Property names, compared in lower case, whose values become address parts. Any
            // property whose name contains add is also treated as an address part.
            List<string> addColumnIgnore = new List<string> { "city", "state", "suburb", "postcode", "post code", "zip", "zip code", "zipcode", "country", "ville", "commune", "département", "région", "code postal", "pays" };

            foreach (DataRow queryRow in queryMain.Rows)
            {
                DataRow row = table.NewRow();
                // Per row, addOuts gathers address parts and labelAdds gathers other property
                // text, each in result-column order.
                List<string> addOuts = new List<string>();
                List<string> labelAdds = new List<string>();
                var countryAdded = false;
                foreach (DataColumn column in queryMain.Columns)
                {
                    // This membership test compares names exactly, unlike the lower-cased
                    // coordinate checks above.
                    if (propertyList.Any(p => p.Name == column.ColumnName))
                    {
                        if (addColumnIgnore.Contains(column.ColumnName.ToLower()) || column.ColumnName.ToLower().Contains("add"))
                        {
                            addOuts.Add(queryRow[column].ToString());
                            // countryAdded becomes true only when a country or pays column has
                            // non-empty text. An empty country cell still leaves room for the
                            // default country.
                            countryAdded |= (column.ColumnName.ToLower() == "country" || column.ColumnName.ToLower() == "pays") && queryRow[column].ToString().Length > 0;
                        }
                        else if (column.ColumnName.ToLower() == "latitude")
                        {
                            row["Latitude"] = queryRow[column];
                        }
                        else if (column.ColumnName.ToLower() == "longitude")
                        {
                            row["Longitude"] = queryRow[column];
                        }
                        else
                        {
                            // Paragraph properties are truncated and formatted only when metadata
                            // was supplied. Otherwise their raw text goes into the label.
                            if (cachedDatabaseMetadata != null)
                            {
                                var dimension = cachedDatabaseMetadata.Dimensions.SingleOrDefault(d => d.Name == queryXml.View.Dimension);
                                var property = dimension?.Properties.SingleOrDefault(p => p.Name == column.ColumnName);

                                if (property?.Type == Property.DataType.Paragraph)
                                {
                                    labelAdds.Add(Property.TruncateAndFormatParagraphProperty(queryRow[column].ToString()));
                                    // continue skips the raw-text add below, so a paragraph value
                                    // appears once.
                                    continue;
                                }
                            }
                            labelAdds.Add(queryRow[column].ToString());
                        }
                    }
                    else if (queryXml.View.Format == "DailyAverage" && column.ColumnName.Contains("Value"))
                    {
                        // double.Parse uses the current culture and throws on text that is not a
                        // number.
                        row["Value"] = double.Parse(queryRow[column].ToString());
                    }
                    else
                    {
                        // In Variance and Stream modes only Variance columns are copied. Other
                        // numeric columns reach the check at 330 and are skipped; for example, a
                        // Budget column in Stream mode is dropped.
                        if (queryXml.View.Mode == "Variance" || queryXml.View.Mode == "Stream")
                        {
                            if (column.ColumnName.Contains("Variance"))
                            {
                                row[column.ColumnName] = double.Parse(queryRow[column].ToString());
                                continue;
                            }
                        }

                        if (queryXml.View.Mode == "PeriodStream" || queryXml.View.Mode == "PeriodVariance")
                        {
                            if (column.ColumnName.Contains("Variance") && column.ColumnName.Contains("Total"))
                            {
                                row[column.TitleWithoutGroup()] = double.Parse(queryRow[column].ToString());
                                continue;
                            }
                        }

                        // Modes other than the four variance and stream modes copy every
                        // non-property column under its own name.
                        if (queryXml.View.Mode != "Variance" && queryXml.View.Mode != "Stream" && queryXml.View.Mode != "PeriodStream" && queryXml.View.Mode != "PeriodVariance")
                        {
                            row[column.ColumnName] = double.Parse(queryRow[column].ToString());
                        }
                    }
                }

                //if no country has been set and there is a default country isnt empty then set the value
                if (!countryAdded)
                {
                    // The user's own setting is tried first, then the system default. A default
                    // that is found becomes the last address part.
                    string defaultCountry = BaseSettingContext.FindUserValue("DefaultCountry", runAsUser.ID);
                    if (string.IsNullOrWhiteSpace(defaultCountry))
                    {
                        defaultCountry = SystemSettingsRepository.Default_Country;
                    }

                    if (!String.IsNullOrWhiteSpace(defaultCountry))
                    {
                        addOuts.Add(defaultCountry);
                    }
                }

                // Parts are joined with a comma and space. For example, address parts Main St,
                // Springfield and default country Australia give Main St, Springfield, Australia.
                row["Label"] = String.Join(", ", labelAdds.ToArray());
                row["Address"] = String.Join(", ", addOuts.ToArray());

                //if latitude and longitude dont exist then lets try to get it from google.
                if (String.IsNullOrEmpty(row["Latitude"].ToString()) || String.IsNullOrEmpty(row["Longitude"].ToString()))
                {
                    var address = row["Address"].ToString();
                    var foundInCache = false;

                    // if overlimit = false and address exists then attempt to find in cache

                    if (!fatalExceptionOccurred)
                    {
                        // The limit is checked before each lookup attempt. With geoCacheLimit 3,
                        // after three successful calls i is 3, the flag turns true, and later rows
                        // use the cache only. A limit of 0 blocks Google calls from the first row
                        // on. The flag is never reset within the call.
                        fatalExceptionOccurred = i >= geoCacheLimit;
                    }

                    if (!String.IsNullOrWhiteSpace(address))
                    {
                        //get an data from db
                        if (MasterContext.MasterEntities.EFGeoCaches.Any(g => g.Address == address))
                        {
                            var geocode = MasterContext.MasterEntities.EFGeoCaches.First(g => g.Address == address);
                            row["Latitude"] = geocode.Latitude;
                            row["Longitude"] = geocode.Longitude;
                            foundInCache = true;
                        }
                    }

                    // if there is an address we still need the latitude and longitude then do a google check if not fatal error
                    if (!foundInCache && !String.IsNullOrWhiteSpace(address) && !fatalExceptionOccurred)
                    {
                        // The key comes from system settings. If that setting is blank, the
                        // fallback below is used.
                        string key = SystemSettingsRepository.GoogleMapsGeocodingAPIKey;
                        if (String.IsNullOrWhiteSpace(key))
                        {
                            key = "YOUR_GOOGLE_MAPS_API_KEY";
                        }

                        var googleGeocode = new GoogleGeocodeRequest(address, key);

                        try
                        {
                            // Execute performs the request. The returned location is converted to
                            // decimal to match the cache entity's fields.
                            googleGeocode.Execute();
                            decimal lat = (decimal)googleGeocode.Response.GetLocation().Latitude;
                            decimal lon = (decimal)googleGeocode.Response.GetLocation().Longitude;

                            MasterContext.MasterEntities.EFGeoCaches.Add(
                                new EFGeoCache() { Address = address, Latitude = lat, Longitude = lon }
                            );
                            // Saving after each lookup stores the coordinates before the next row.
                            // A later row with the same address then finds it in the cache instead
                            // of calling Google.
                            MasterContext.MasterEntities.SaveChanges();

                            row["Latitude"] = lat;
                            row["Longitude"] = lon;

                            // i grows only after the lookup and the save both succeed. Failed
                            // lookups do not count against geoCacheLimit.
                            i++;
                        }
                        catch (GeocodeException ex)
                        {
                            fatalExceptionOccurred |= ex.IsFatal;
                            exceptions.Add(ex);
                        }
                    }
                }

                // The row is added whether or not coordinates were found, so the output has one
                // row per result row.
                table.Rows.Add(row);

            }
            if (exceptions.Any())
            {
                List<string> logEntries = exceptions.Select(ex => ex.ToLogEntry()).ToList();
                // All collected failures are written as one error entry under GEOCODE, with one
                // line per exception.
                ApplicationErrorLogger.LogError(string.Join(Environment.NewLine, logEntries), "GEOCODE");
            }

            // Records the number of successful Google lookups made for this database.
            MasterContext.LogActivity.LogMapActivity(databaseID, i);
            return table;
        }

        public NormalizedRestriction GetRestrictionForDatabase(int databaseId, IQueryUser queryUser)
        {
            return MasterContext.Restrictions.GetRestrictionForUserAndDatabase(queryUser.ID, databaseId);
        }

        // Get a user with entity data for processing a query.
        public IQueryUser GetRunAsUserOrDefault(int? runAsUserID = null)
        {
            // With an explicit ID the lookup result is returned as is, even null. Without one, the
            // current user's QueryAsUser is tried, then the current user entity.
            EFUser user = null;
            if (runAsUserID != null)
            {
                user = MasterContext.Users.GetEntityByID(runAsUserID.Value);
            }
            else
            {
                user = MasterContext.Users.GetEntityByID(MasterContext.User.QueryAsUser.ID);
                if (user == null)
                {
                    user = MasterContext.UserEntity;
                }
            }
            return user;
        }

        public void UpdateFromDatabaseHistory(QueryXml queryXml, int databaseID)
        {
            // The entity lookup sits outside the try, so its failures propagate. Failures while
            // applying history are logged and swallowed, leaving queryXml partly or wholly
            // unchanged.
            EFDatabase database = DatabaseRepository.GetEntityByID(databaseID);
            try
            {
                queryXml.UpdateWithLatestHistory(database.DatabaseHistories.AsQueryable());
            }
            catch (Exception ex)
            {
                ApplicationErrorLogger.LogException(ex);
            }
        }

        public void UpdateFromDatabaseHistory(QueryXml.Column column, int databaseID)
        {
            // FindEntityByID can return null, which is reported as NotFoundException.
            var database = DatabaseRepository.FindEntityByID(databaseID);

            if (database == null)
            {
                throw new NotFoundException(typeof(Models.Database));
            }

            // History is passed newest StartDate first.
            column.UpdateWithLatestHistory(database.DatabaseHistories.OrderByDescending(x => x.StartDate));
        }

        public static IQueryFlags GetQueryFlags(ILicenceSettingContext licenses, IFeatureFlagRepository flags)
        {
            // Static, so the flags can be built without a QueryContext. The argument order must
            // match the QueryFlags constructor parameters, because all but one are feature-flag
            // values from the same repository.
            return new QueryFlags(
                licenses.Licence_Financial_Statements,
                flags.Feature_FSApp,
                flags.Feature_FSInverseVariance,
                flags.Feature_FSHybridStreams,
                flags.Feature_FSTrialBalance2,
                flags.Feature_DisableAnalyticsExpressionParsing,
                flags.Feature_DisableMultipleTransGuard,
                flags.Feature_CoreNewGenCharts,
                flags.Feature_QEAvoidSummaryPeriodDimensionViews
            );
        }

        #endregion

        public void Dispose()
        {
            // SuppressFinalize follows the standard dispose pattern, even though the class
            // declares no finalizer.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only managed cleanup happens, and only when called from Dispose().
            if (!disposing)
                return;

            // The ?. allows disposal when QueryService was never read.
            _queryService?.Dispose();
        }
    }
}
