/*
 * Serves the query screen. It checks that the current user may reach a database, favourite or
 * widget, then builds a QueryXml from stored defaults, saved queries or posted JSON. URL
 * parameters are layered on top, and the result is rendered through the shared Index view. The
 * controller also answers the page's AJAX calls for customising, debugging, emailing, exporting,
 * formatting and cell lookups. Queries run through RunQuery, DynamicQueryHandler or query objects
 * built on AppContext.Master.Query.QueryService, with metadata taken from AppContext.Cache. The
 * page entry points and FormatMeasures empty the query result cache that ParagraphValue later
 * reads, and exports turn results into table results before handing them to the HTML, CSV, KML or
 * workbook exporters under a timeout checker.
 */
using Dorlavex.App;
using Dorlavex.App.Settings;
using Dorlavex.Branding;
using Dorlavex.Cache;
using Dorlavex.Controllers.API.Databases.Query;
using Dorlavex.Controllers.Handlers;
using Dorlavex.Database.Metadata;
using Dorlavex.Exports;
using Dorlavex.Exports.Workbooks;
using Dorlavex.Identity;
using Dorlavex.Json;
using Dorlavex.Loggers;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Users;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Settings;
using Dorlavex.Models;
using Dorlavex.Models.Master;
using Dorlavex.Models.Master.QueryUpdating;
using Dorlavex.Models.ProcessedQueryResult;
using Dorlavex.Models.ProcessedQueryResult.QueryCustomisation;
using Dorlavex.Models.QueryExecution.Validation;
using Dorlavex.Models.QueryExporters;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Query;
using Dorlavex.Query.ExecutionHelper;
using Dorlavex.Query.Finance.CustomColumns;
using Dorlavex.QueryModels;
using Dorlavex.Security.Filters;
using Dorlavex.SharedModels;
using Dorlavex.ViewModels;
using Shared;
using Shared.CQS;
using Shared.Email;
using Shared.Email.StandardEmails.Models;
using Shared.Email.StandardEmails.Templating;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.StopwatchReaders;
using Shared.Threading;
using Shared.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json;
using DorlavexLogger = Dorlavex.Loggers.DorlavexLogger;
using NestedQuery = Dorlavex.Master.Models.WidgetXml.NestedQuery;
using TableRequest = Dorlavex.ProcessedQueryResult.ResultModels.StandardResult.TableRequest;
using Shared.App.Session;

namespace Dorlavex.Controllers
{
    /// <summary>
    /// Actions read the current user, its databases and the persistence context through master and
    /// AppContext, which are not declared in this class. Authorisation failures surface as
    /// NotAuthorisedException. The JSON actions that wrap their work in try blocks turn any
    /// exception into an error reply with ExceptionResult instead of letting it escape.
    /// </summary>
    public class QueryController : Base2Controller
    {
        /// <summary>
        /// Stores each injected service in a property of the same role. Nothing is validated here,
        /// so a null dependency only fails when an action that uses it runs.
        /// </summary>
        public QueryController(
            ICalendarContext calendarContext,
            ILogRecentContext logRecentContext,
            IQueryHandler<GetQueryQuery, QueryXml> getQueryHandler,
            ILicenceSettingContext licenceSettingContext,
            IAuthorisationRequestor authorisationRequestor,
            IFavouriteContext favourites,
            IFeatureFlagRepository featureFlagRepository,
            IProfileSettingContext profileSettings,
            IApplicationErrorLogger applicationErrorLogger,
            ISmtpSender smtpSender,
            ISmtpMessageFactory smtpMessageFactory,
            IBrandProvider brandProvider,
            IStaticAssetsProvider staticAssetsProvider,
            IUserSettingRepository userSettingRepository,
            IDatabaseAuthoriser databaseAuthoriser,
            IDatabaseRepository databaseRepository,
            ISettingValueRepository settingValueRepository,
            IGlobalIdentifierLookup globalIdentifierLookup,
            ISubdomainProvider subdomainProvider
            ) : base()
        {
            LogRecentContext = logRecentContext;
            Calendar = calendarContext;
            GetQueryHandler = getQueryHandler;
            LicenceSettingContext = licenceSettingContext;
            AuthorisationRequestor = authorisationRequestor;
            Favourites = favourites;
            FeatureFlagRepository = featureFlagRepository;
            ProfileSettingContext = profileSettings;
            ApplicationErrorLogger = applicationErrorLogger;
            SmtpSender = smtpSender;
            SmtpMessageFactory = smtpMessageFactory;
            BrandProvider = brandProvider;
            StaticAssetsProvider = staticAssetsProvider;
            UserSettingRepository = userSettingRepository;
            DatabaseAuthoriser = databaseAuthoriser;
            DatabaseRepository = databaseRepository;
            SettingValueRepository = settingValueRepository;
            GlobalIdentifierLookup = globalIdentifierLookup;
            SubdomainProvider = subdomainProvider;
        }

        public IBrandProvider BrandProvider { get; set; }
        public ISettingValueRepository SettingValueRepository { get; }

        protected IGlobalIdentifierLookup GlobalIdentifierLookup { get; }
        protected IDatabaseRepository DatabaseRepository { get; }

        IAuthorisationRequestor AuthorisationRequestor { get; }
        IFavouriteContext Favourites { get; }
        IFeatureFlagRepository FeatureFlagRepository { get; }
        IProfileSettingContext ProfileSettingContext { get; }

        ILogRecentContext LogRecentContext { get; }
        ICalendarContext Calendar { get; }
        IQueryHandler<GetQueryQuery, QueryXml> GetQueryHandler { get; }
        ILicenceSettingContext LicenceSettingContext { get; }

        IApplicationErrorLogger ApplicationErrorLogger { get; }
        ISmtpSender SmtpSender { get; }
        ISmtpMessageFactory SmtpMessageFactory { get; }
        IStaticAssetsProvider StaticAssetsProvider { get; }
        IUserSettingRepository UserSettingRepository { get; }
        IDatabaseAuthoriser DatabaseAuthoriser { get; }
        ISubdomainProvider SubdomainProvider { get; }

        /// <summary>
        /// Class-wide NLog logger. In this file it is written to only from the failure path of
        /// Export, alongside ApplicationErrorLogger.
        /// </summary>
        static readonly NLog.Logger s_logger = NLog.LogManager.GetCurrentClassLogger();

        [HttpPost]
        public ActionResult ChartBlobEcho(string data, string filename)
        {
            // Remove unwanted data
            data = data.Replace("data:image/png;base64,", "");

            // Decodes what is left after stripping the PNG data-URL prefix. Any other prefix, or
            // text that is not valid base64, makes Convert.FromBase64String throw a
            // FormatException that this action does not catch. The decoded bytes are returned
            // unchanged as a PNG download named by the caller.
            var bytes = Convert.FromBase64String(data);

            return File(bytes, "image/png", filename);
        }

        /// <summary>
        /// Runs a CustomiseQuery for the posted query and returns its result as JSON, with the
        /// column list rebuilt for presentation. Authorisation is three steps in order: the user
        /// must have a UserDatabase row for the ID, the database must exist, and it must either
        /// authorise the user or the user must be an administrator. Any exception, including these,
        /// becomes an error JSON through ExceptionResult.
        /// </summary>
        [HttpPost]
        public JsonResult Customise(int databaseID, QueryXml queryXml)
        {
            try
            {
                // All returns true on an empty list, so a user with no database links is refused
                // here. This check runs before the administrator exemption below, so an
                // administrator also needs a link to the database.
                if (master.User.UserDatabases.All(d => d.DatabaseID != databaseID))
                {
                    throw new NotAuthorisedException(Language.YouAreNotAuthorised);
                }

                var database = master.Databases.Find(databaseID);
                if (database == null)
                {
                    throw new NotFoundException(Language.DatabaseDoesNotExist);
                }

                if (!database.IsAuthorised(master.User) && !master.User.IsAdministrator)
                {
                    throw new NotAuthorisedException(Language.YouAreNotAuthorisedToViewThisDatabase);
                }

                // Metadata comes from the shared cache keyed by database name. The query is
                // processed with the current user's ID as runAsUserID; unlike Data, this action
                // takes no run-as parameter.
                var customiseQuery = new CustomiseQuery(AppContext.Master.Query.QueryService, queryXml, database.ID, AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name));
                customiseQuery.Process(runAsUserID: AppContext.Master.User.ID);
                var result = customiseQuery.Result;

                // The factory is built from the posted QueryXml and maps the result's raw columns
                // to customisation columns. Each column is then converted with
                // ToPresentationCustomColumn, and the new list replaces the result's columns
                // before serialisation.
                result.Columns = new QueryCustomisationColumnFactory(queryXml)
                    .CreateColumnsFrom(result.Columns)
                    .Select(c => c.ToPresentationCustomColumn()).ToList();

                // Copies the posted chart settings onto the result so the client receives them
                // back in the same JSON reply.
                result.Chart = queryXml.Chart;

                return Json(result);
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }


        /// <summary>
        /// Uses the same three-step authorisation as Customise, then a finance-only check, then
        /// CustomiseFsTransactionQuery followed by derived-column placeholders.
        /// </summary>
        [HttpPost]
        public JsonResult CustomiseFsTransaction(int databaseID, QueryXml queryXml)
        {
            // This route exists to enable an analysis query to apply custom cost / profit / quantity calculations
            // independent of financial statement results. (as we do for normal financial transaction view)

            try
            {
                if (master.User.UserDatabases.All(d => d.DatabaseID != databaseID))
                {
                    throw new NotAuthorisedException(Language.YouAreNotAuthorised);
                }

                var database = master.Databases.Find(databaseID);
                if (database == null)
                {
                    throw new NotFoundException(Language.DatabaseDoesNotExist);
                }

                if (!database.IsAuthorised(master.User) && !master.User.IsAdministrator)
                {
                    throw new NotAuthorisedException(Language.YouAreNotAuthorisedToViewThisDatabase);
                }

                if (!queryXml.View.IsFinance())
                {
                    // A non-finance view is rejected with a bare Exception, which the catch below
                    // hands to ExceptionResult like any other failure.
                    throw new Exception();
                }

                var customiseQuery = new CustomiseFsTransactionQuery(AppContext.Master.Query.QueryService, queryXml, database.ID, AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name));
                customiseQuery.Process(runAsUserID: AppContext.Master.User.ID);
                var result = customiseQuery.Result;

                // update columns with derived fields for cost, price and quantity
                var handler = new AddPlaceholdersForDerivedFinancialColumns();
                // The command is given the result object itself, so the placeholder columns the
                // handler adds for cost, price and quantity are part of the JSON returned below.
                // This step must therefore run before serialisation.
                handler.Handle(new AddPlaceholdersForDerivedFinancialColumnsCommand { queryXml = result });

                result.Chart = queryXml.Chart;

                return Json(result);
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpPost]
        public ActionResult Data(int databaseID, string query, string runAs, TableRequest tableRequest, int? widgetID)
        {
            // Converts the posted JSON string with QueryContext rather than model binding.
            // Authorisation, execution and paging are then left to DynamicQueryHandler, which
            // receives the table request, the run-as name and the controller itself.
            QueryXml queryXml = QueryContext.ConvertFromJsonString(query);

            // Reading .Result waits synchronously for the handler's task inside this synchronous
            // action. The returned object is then turned into an MVC result by its own
            // ToMvcResult.
            var result = DynamicQueryHandler.ForMvcController(this, queryXml, databaseID, tableRequest, runAs).Result;

            return result.ToMvcResult();
        }


        /// <summary>
        /// Opens the query page for a database, starting from the user's stored query. The
        /// dimension and mode URL parameters and the per-dimension selection parameters can adjust
        /// it. A missing, unauthorised or unavailable database throws, and this action does not
        /// catch those exceptions.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult> Database(int id, string dimension, string mode)
        {
            // The Databases permission is checked before anything else is loaded. Its return
            // value, if any, is not inspected here.
            AuthorisationRequestor.Authorise("Databases");

            // Empties the shared query result cache as a whole, not only the entries for this
            // database, so ParagraphValue calls from the new page do not reuse results cached
            // earlier.
            ClearQueryCache();

            var database = master.Databases.Find(id);

            if (database == null)
            {
                throw new NotFoundException(Language.DatabaseDoesNotExist);
            };

            // Unlike Customise, no administrator exemption applies here: the database itself must
            // authorise the user.
            if (!database.IsAuthorised(master.User))
            {
                throw new NotAuthorisedException(Language.YouAreNotAuthorisedToViewThisDatabase);
            }

            if (!master.DatabaseIsReady(database))
            {
                throw new Exception(Language.DatabaseIsUnavailable);
            }

            // Finance databases are logged as accessed only after every check above has passed, so
            // refused requests are not recorded.
            if (database.Type == "Finance")
            {
                DorlavexLogger.FinanceDatabaseAccessed(AppContext, this);
            }

            GenieViewModel? genieModel = null;
            // Both the global and the current user's Feature_Genie setting are read as strings,
            // and GenieViewModel.IsGenieEnabled decides from the pair. When it returns false, the
            // model stays null and the view gets no Genie assets.
            var globalIsGenieEnabled = SettingValueRepository.GetGlobalSettingValueOrDefault<string>("Feature_Genie");
            var userIsGenieEnabled = SettingValueRepository.GetCurrentUserSettingValueOrDefault<string>("Feature_Genie");

            if (GenieViewModel.IsGenieEnabled(globalIsGenieEnabled, userIsGenieEnabled))
            {
                genieModel = await new GetGenieAssets().Handle(new GetGenieAssetsQuery());
                // A missing subdomain becomes an empty string, and the organisation name comes
                // from the licence.
                genieModel.Subdomain = SubdomainProvider.Subdomain?.Value ?? "";
                genieModel.OrganisationName = LicenceSettingContext.Licence_Name;
            };

            // Single throws if the user has no link to this database, even though IsAuthorised
            // passed above, and it also throws if there are duplicate links.
            UserDatabase userDatabase = master.User.UserDatabases.Single(udb => udb.DatabaseID == database.ID);
            var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);
            var userDatabaseMetadata = AppContext.Cache.UserDatabaseMetadataCache.GetOrGenerateValue(userDatabase);

            // Without the CountMeasures permission, the count measures on the user metadata are
            // replaced with an empty list before the query and view model are built from that
            // metadata.
            if (!AuthorisationRequestor.IsAuthorised("CountMeasures"))
            {
                userDatabaseMetadata.CountMeasures = new List<Measure>();
            }

            // Loads the user's starting query through the injected handler. The handler receives
            // both database-wide and user-specific metadata, the user's link and ID, and the
            // favourite context.
            var query = GetQueryHandler.Handle(new GetQueryQuery
            {
                DatabaseID = database.ID,
                DatabaseMetadata = databaseMetadata,
                FavouriteContext = Favourites,
                UserDatabase = userDatabase,
                UserDatabaseMetadata = userDatabaseMetadata,
                UserID = AppContext.Master.User.ID
            });

            // A dimension from the URL is used only if the user's metadata lists it. For example,
            // dimension=Customer with no mode sets the view to Customer in Period mode and adds
            // the property names returned by AttemptGetFirstTwoAvailablePropertiesForDimension. An
            // unlisted name is ignored, and the stored query keeps its dimension.
            if (!string.IsNullOrEmpty(dimension) && userDatabaseMetadata.Dimensions.Any(d => d.Name == dimension))
            {
                // Prioritise dimension in the URL
                query.View.Dimension = dimension;
                if (string.IsNullOrEmpty(mode))
                {
                    query.View.Mode = "Period";
                }
                query.Properties(dimension, userDatabaseMetadata.AttemptGetFirstTwoAvailablePropertiesForDimension(dimension).Select(p => p.Name));
            }

            // An explicit mode always overrides the query's mode. If the query then reports a
            // company or transaction view, the dimension is cleared. Otherwise, when no dimension
            // was given in the URL, a dimension and its properties are taken from
            // AttemptGetDimensionWithTwoAvailablePropertiesOrFirstAvailable.
            if (!string.IsNullOrEmpty(mode))
            {
                query.View.Mode = mode;

                if (query.IsCompany() || query.IsTransaction())
                {
                    query.View.Dimension = null;
                }
                else if (string.IsNullOrEmpty(dimension))
                {
                    (var selectedDimension, var properties) = userDatabaseMetadata.AttemptGetDimensionWithTwoAvailablePropertiesOrFirstAvailable();
                    query.View.Dimension = selectedDimension;
                    query.Properties(selectedDimension, properties.Select(p => p.Name));
                }
            }

            // URL selections are applied last, after dimension and mode are settled, so they act
            // on whichever query results from the steps above.
            ApplyUrlSelections(query, databaseMetadata);

            // The page kind string Database, the Genie model and the error logger are passed to
            // the shared Index view.
            var model = new QueryViewModel(
                master,
                AppContext.Cache,
                userDatabase,
                query,
                "Database",
                Calendar,
                DatabaseAuthoriser,
                new NextGenModesSetting(AppContext),
                GlobalIdentifierLookup,
                genie: genieModel,
                errorLogger: this.ApplicationErrorLogger
            );

            // The database is added to the user's recent list only after the model was built, so a
            // failure above leaves no recent entry.
            LogRecentContext.LogRecentDatabaseForCurrentUser(database.ID, database.DisplayName);

            return View("Index", model);
        }

        /// <summary>
        /// Posted variant of Database that starts from queryJson when one is sent and otherwise
        /// falls back to the user's default query. It repeats the same checks and URL handling. It
        /// builds no Genie model, does not log finance access and does not remove count measures.
        /// </summary>
        [HttpPost]
        public ActionResult DatabaseWithQuery(int id, string queryJson, string dimension, string mode)
        {
            AuthorisationRequestor.Authorise("Databases");

            ClearQueryCache();

            var database = master.Databases.Find(id);

            if (database == null)
            {
                throw new NotFoundException(Language.DatabaseDoesNotExist);
            };

            if (!database.IsAuthorised(master.User))
            {
                throw new NotAuthorisedException(Language.YouAreNotAuthorisedToViewThisDatabase);
            }

            if (!master.DatabaseIsReady(database))
            {
                throw new Exception(Language.DatabaseIsUnavailable);
            }

            UserDatabase userDatabase = master.User.UserDatabases.Single(udb => udb.DatabaseID == database.ID);
            var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);
            var userDatabaseMetadata = AppContext.Cache.UserDatabaseMetadataCache.GetOrGenerateValue(userDatabase);

            var defaultQuery = userDatabase.GetDefaultQuery(databaseMetadata, userDatabaseMetadata);
            // An empty or null queryJson yields the default query. The default is computed in both
            // cases, even when it is not used.
            var query = !string.IsNullOrEmpty(queryJson) ? QueryContext.ConvertFromJsonString(queryJson) : defaultQuery;

            if (!string.IsNullOrEmpty(dimension) && userDatabaseMetadata.Dimensions.Any(d => d.Name == dimension))
            {
                // Prioritise dimension in the URL
                query.View.Dimension = dimension;
                if (string.IsNullOrEmpty(mode))
                {
                    query.View.Mode = "Period";
                }
                query.Properties(dimension, userDatabaseMetadata.AttemptGetFirstTwoAvailablePropertiesForDimension(dimension).Select(p => p.Name));
            }

            if (!string.IsNullOrEmpty(mode))
            {
                query.View.Mode = mode;

                if (query.IsCompany() || query.IsTransaction())
                {
                    query.View.Dimension = null;
                }
                else if (string.IsNullOrEmpty(dimension))
                {
                    (var selectedDimension, var properties) = userDatabaseMetadata.AttemptGetDimensionWithTwoAvailablePropertiesOrFirstAvailable();
                    query.View.Dimension = selectedDimension;
                    query.Properties(selectedDimension, properties.Select(p => p.Name));
                }
            }

            ApplyUrlSelections(query, databaseMetadata);

            var model = new QueryViewModel(
                master,
                AppContext.Cache,
                userDatabase,
                query,
                "Database",
                Calendar,
                DatabaseAuthoriser,
                new NextGenModesSetting(AppContext),
                GlobalIdentifierLookup,
                errorLogger: this.ApplicationErrorLogger
            );

            LogRecentContext.LogRecentDatabaseForCurrentUser(database.ID, database.DisplayName);

            return View("Index", model);
        }

        /// <summary>
        /// Renders the Json view with only the database ID in ViewBag. No authorisation or database
        /// lookup happens here.
        /// </summary>
        [HttpGet]
        public ActionResult Json(int databaseID)
        {
            ViewBag.DatabaseID = databaseID;
            return View("Json");
        }

        /// <summary>
        /// Runs a QueryDebug only for users that UserCanDebug allows, judged from the authorisation
        /// requestor and settings. Other users get a NotAuthorisedException result without the
        /// database being touched.
        /// </summary>
        [HttpPost]
        public JsonResult Debug(int databaseID, string queryJson)
        {
            var authorisationQuery = new UserCanDebug(AuthorisationRequestor, SettingValueRepository);
            var canDebug = authorisationQuery.CanDebug();

            if (canDebug)
            {
                try
                {
                    // Single throws for an unknown ID. The catch below turns that failure, an
                    // unavailable database or unreadable JSON into an error result.
                    var database = master.Databases.Single(d => d.ID == databaseID);
                    if (!master.DatabaseIsReady(database))
                    {
                        throw new Exception(Language.DatabaseIsUnavailable);
                    }

                    // The JSON is deserialised directly with Newtonsoft here, not through
                    // QueryContext as in Data. The result goes back through JsonNetResult rather
                    // than the controller's Json.
                    var queryXml = Newtonsoft.Json.JsonConvert.DeserializeObject<QueryXml>(queryJson);

                    var query = new QueryDebug(AppContext.Master.Query.QueryService, queryXml, database.ID, AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name));
                    query.Process(runAsUserID: AppContext.Master.User.ID);

                    var result = query.Result;

                    return JsonNetResult.Json(result);
                }
                catch (Exception ex)
                {
                    return ExceptionResult(ex);
                }
            }
            else
            {
                return ExceptionResult(new NotAuthorisedException(Language.YouAreNotAuthorised));
            }
        }

        /// <summary>
        /// Runs the posted query, renders it through HtmlExporter, wraps the body in the
        /// notification email template and sends one message per recipient. SMTP must be configured
        /// and an address given. The database must exist and authorise the user unless the user is
        /// an administrator. Failures become an error JSON, and a run that reaches the end always
        /// returns success true.
        /// </summary>
        [HttpPost]
        public JsonResult Email(string email, string subject, string notes, int databaseID, QueryXml queryXml)
        {
            try
            {
                if (!SmtpSender.IsConfigured())
                {
                    throw new Exception("SMTP is not available.");
                }
                if (string.IsNullOrEmpty(email))
                {
                    throw new Exception("Email address is null.");
                }

                bool success = true;

                var database = master.Databases.Find(databaseID);
                if (database == null)
                {
                    throw new NotFoundException(Language.DatabaseDoesNotExist);
                }

                if (!database.IsAuthorised(master.User) && !AppContext.Master.User.IsAdministrator)
                {
                    throw new NotAuthorisedException(Language.YouAreNotAuthorisedToViewThisDatabase);
                }

                var cachedDatabaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);

                var stopwatch = Stopwatch.StartNew();

                var queryResult = RunQuery(queryXml, database.ID, cachedDatabaseMetadata);
                var tableResult = ConstructTableResult(queryResult, queryXml, database);
                var exporter = new HtmlExporter(queryXml, tableResult, database, null);
                var htmlBodyContent = exporter.Result;
                var emailBodyContent = StripHtmlTags.ExtractBody(htmlBodyContent);

                // The sender's display name falls back to the username when the user's name is
                // blank. The sender address is the user's own email.
                var senderName = string.IsNullOrWhiteSpace(AppContext.Master.User.Name) ? AppContext.Master.User.Username : AppContext.Master.User.Name;
                var senderAddress = AppContext.Master.User.Email;

                var bodyMessage = emailBodyContent;
                // The user's notes are HTML-encoded before being placed above the exported table,
                // so markup in them shows as text. The whole body is then wrapped in a one-cell
                // table with a margin.
                if(!string.IsNullOrWhiteSpace(notes))
                {
                    bodyMessage = $"<div style='font-family: \"Helvetica Neue\",Helvetica,Arial,sans-serif;'>{HttpUtility.HtmlEncode(notes)}<br /><br /></div>" + bodyMessage;
                }
                bodyMessage = "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" style=\"margin:0.5em;\"><tr><td>" + bodyMessage + "</td></tr></table>";

                // The template receives no greeting, the email logo URL from the static assets
                // provider, the assembled HTML as the message and the subject as the title.
                var emailBody =
                    new DefaultTemplateFactory().CreateNotificationEmailTemplate().Execute(
                        new EmailNotificationModel
                        {
                            Greeting = null,
                            LogoLink = StaticAssetsProvider.GetEmailLogoUrl(),
                            Message = bodyMessage,
                            Title = subject
                        }
                    );

                // The message is created with an empty recipient list; recipients are added one at
                // a time in the loop below.
                var message = SmtpMessageFactory.CreateMessage(new List<string>(), subject, emailBody, null, null, senderName, senderAddress);

                // Addresses are split on semicolons and trimmed. Each one becomes the sole To
                // recipient, the message is sent, and To is cleared, so recipients do not see each
                // other; two addresses joined by ';' produce two sends. A send failure stops the
                // loop, leaving later addresses unsent, and the catch returns an error.
                var addresses = email.Split(";".ToCharArray());
                foreach (var address in addresses)
                {
                    var trimmedAddress = address.Trim();
                    message.To.Add(new SmtpAddress(trimmedAddress));
                    SmtpSender.Send(message);
                    message.To.Clear();
                }

                // The logged duration covers query execution, rendering and sending, since the
                // stopwatch started before RunQuery.
                if (master.User.ShouldLogQuery(master))
                {
                    master.LogQuery("Email", master.User, database, queryXml, TimeSpan.FromMilliseconds(stopwatch.ElapsedMilliseconds));
                }

                return Json(new { success });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Exports the posted query as CSV, KML, PDF, XLSX or printable HTML. The profile must
        /// allow the type, and the database must exist, authorise the user (or the user be an
        /// administrator) and be ready. Row limiting is switched off, the data is fetched, and the
        /// file is built under a timeout checker. Each outcome is reported on the export metric.
        /// Any exception is written to both loggers and turned into a 400 or 500 response by
        /// GetResponseForExportFailure.
        /// </summary>
        [HttpPost]
        public ActionResult Export(string type,int databaseID,string json)
        {
            // The metric is started from the type before any check, so a refused or unsupported
            // export is still reported, as a failure from the catch block.
            var metric = CreateExportMetric.StartMetricRecording(type);
            
            var stopwatch = Stopwatch.StartNew();
            var readableStopwatch = new ReadableStopwatch(stopwatch);
            metric.WithStopwatch(readableStopwatch);

            try
            {
                // The user's time zone is read up front; it is used only to stamp the file name.
                var currentAppTime = AppContext.Master.User.TimeZoneInfo;

                var licenceFinancial = LicenceSettingContext.Licence_Financial_Statements;
                var licenceBFA = LicenceSettingContext.Licence_Budgeting_And_Forecasting;
                Profile profile = master.User.GetProfileOrDefault(licenceFinancial, licenceBFA);

                // Each known type needs its matching profile flag. A type outside these five
                // passes all checks and reaches the default case of the switch, which throws
                // ArgumentException after the query has already run.
                if (type == "PRINT" && !profile.Export_Print)
                {
                    throw new NotAuthorisedException(Language.YouAreNotAuthorised);
                }

                if (type == "PDF" && !profile.Export_PDF)
                {
                    throw new NotAuthorisedException(Language.YouAreNotAuthorised);
                }

                if (type == "XLSX" && !profile.Export_XLSX)
                {
                    throw new NotAuthorisedException(Language.YouAreNotAuthorised);
                }

                if (type == "CSV" && !profile.Export_CSV)
                {
                    throw new NotAuthorisedException(Language.YouAreNotAuthorised);
                }

                if (type == "KML" && !profile.Export_KML)
                {
                    throw new NotAuthorisedException(Language.YouAreNotAuthorised);
                }

                // Get the database to query against
                var database = master.Databases.Find(databaseID);
                if (database == null)
                {
                    throw new NotFoundException(Language.DatabaseDoesNotExist);
                }
                
                // The database name is attached to the metric as soon as the database is found,
                // before authorisation, so refused exports still carry it.
                metric.WithDatabaseName(database.DisplayName);

                if (!database.IsAuthorised(master.User) && !AppContext.Master.User.IsAdministrator)
                {
                    throw new NotAuthorisedException(Language.YouAreNotAuthorisedToViewThisDatabase);
                }

                if (!master.DatabaseIsReady(database))
                {
                    throw new Exception(Language.DatabaseIsUnavailable);
                }

                // Construct the query parameters received in the HTTP POST message
                var queryXml = Newtonsoft.Json.JsonConvert.DeserializeObject<QueryXml>(HttpUtility.UrlDecode(json));

                // Ensure row limiting is disabled
                queryXml.View.LimitRows = false;

                // Metadata comes from the shared cache and is reused by the geocode, query and
                // workbook steps below.
                var cachedDatabaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);

                QueryResult queryResult = null;

                DataTable geoResult = null;

                // Query for the appropriate data
                if (type == "KML")
                {
                    // Geocode option uses geocodes to build the file, this means we do not want to extract the
                    // dimension results from the extracttable element. The query with geocode will only produce
                    // a main element.
                    var geoCacheLimit = master["geoCacheLimit"] == null ? (int?)null : int.Parse(master["geoCacheLimit"]);

                    if (!geoCacheLimit.HasValue)
                    {
                        geoCacheLimit = Dorlavex.Constants.Mapping.DEFAULT_PER_QUERY_GEOCODE_REQUEST_LIMIT;
                    }

                    geoResult = AppContext.Master.Query.Geocode(queryXml, database.ID, geoCacheLimit.Value, false, null, cachedDatabaseMetadata);

                    metric.WithDataTable(geoResult);
                }
                else if (type == "XLSX")
                {
                    // log: false keeps RunQuery from logging, because the export is logged once
                    // below under its own label. This branch and the final else run the same call.
                    queryResult = RunQuery(queryXml, database.ID, cachedDatabaseMetadata, log: false);

                    metric.WithQueryResult(queryResult);
                }
                else
                {
                    queryResult = RunQuery(queryXml, database.ID, cachedDatabaseMetadata, log: false);

                    metric.WithQueryResult(queryResult);
                }

                // The label includes the type, for example Export (CSV). The elapsed time here
                // covers only validation and data retrieval, not file building.
                if (master.User.ShouldLogQuery(master))
                {
                    master.LogQuery("Export (" + type + ")", master.User, database, queryXml, TimeSpan.FromMilliseconds(stopwatch.ElapsedMilliseconds));
                }

                // The file name is the localised Export word followed by the user's local date and
                // time as yyyyMMdd-HHmmss. Each case adds its own extension, except PRINT, which
                // is returned without a download name.
                var fileName = $"{Language.Export}-{Utilities.DateTimeNowWithTimezone(currentAppTime):yyyyMMdd-HHmmss}";

                TableResult tableResult = null;

                // A single checker shares the export stopwatch started at the top and is passed to
                // table construction and the exporters. The timeout therefore counts time already
                // spent querying.
                var timeoutChecker = GetExportTimeoutChecker(stopwatch);

                switch (type)
                {
                    case "CSV":

                        // isExport: true is passed so the table is built for export, and the same
                        // checker is handed to both table construction and the CSV exporter.
                        tableResult = ConstructTableResultWithTimeout(queryResult, queryXml, database, timeoutChecker, isExport: true);

                        // Create the file contents
                        var bytes = new CsvExporter(tableResult, timeoutChecker).Result;
                        var csvResult = File(bytes, "text/csv", fileName + ".csv");

                        metric
                            .WithFile(csvResult.FileContents)
                            .SendSuccess(AppContext);

                        return csvResult;

                    case "KML":
                        // KML is built from the geocode DataTable alone; it uses no table result
                        // and no timeout checker.
                        var exporterResult = new KmlExporter(geoResult).Result;
                        var result = File(exporterResult, "application/xml", fileName + ".kml");

                        metric
                            .WithFile(result.FileContents)
                            .SendSuccess(AppContext);

                        return result;

                    case "PDF":

                        // PDF goes through the workbook exporter with paragraph property values
                        // truncated, a flag the XLSX case leaves at its default of false.
                        var workbook = CreateWorkbookExporter(queryResult, queryXml, databaseID, database, cachedDatabaseMetadata, timeoutChecker, WorkbookExportFileType.PDF, truncateParagraphPropertyValues: true).Run().GetOutput();
                        var pdfResult = File(workbook, "application/pdf", fileName + ".pdf");

                        metric
                            .WithFile(pdfResult.FileContents)
                            .SendSuccess(AppContext);

                        return pdfResult;

                    case "PRINT":

                        // Construct a TableResult from the query results
                        tableResult = ConstructTableResultWithTimeout(
                            queryResult, queryXml, database, timeoutChecker, isExport: true);

                        // Create the HTML content
                        var print = new HtmlExporter(queryXml, tableResult, database, timeoutChecker).Result;
                        // The printable HTML is returned as UTF-8 bytes with a text/html content
                        // type and no file name.
                        var printResult = File(System.Text.Encoding.UTF8.GetBytes(print), "text/html");

                        metric
                            .WithFile(printResult.FileContents)
                            .SendSuccess(AppContext);

                        return printResult;

                    case "XLSX":
                        // The column count is checked against the XLSX limit before any workbook
                        // work starts. A wider result fails through the catch like any other
                        // error.
                        if (queryResult.Main.Columns.Count > Dorlavex.Constants.ExportConstants.MaxXlsxColumns)
                        {
                            throw new Exception(Language.YouCannotExportToXLSXWithMoreThan16384Columns);
                        }
                        // Create the Excel spreadsheet content
                        var excelResult = CreateWorkbookExporter(queryResult, queryXml, databaseID, database, cachedDatabaseMetadata, timeoutChecker, WorkbookExportFileType.XLSX).Run().GetOutput();
                        var xlsxResult = File(excelResult, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileName + ".xlsx");

                        metric
                            .WithFile(xlsxResult.FileContents)
                            .SendSuccess(AppContext);

                        return xlsxResult;

                    default:
                        throw new ArgumentException(Language.UnsupportedFileType, nameof(type));
                }
            }
            catch (Exception ex)
            {
                // The catch parses the posted JSON again so it can be logged. The logged template
                // carries the database ID, the type, whether the query is finance and the
                // exception message.
                var queryXml = Newtonsoft.Json.JsonConvert.DeserializeObject<QueryXml>(HttpUtility.UrlDecode(json));
                s_logger.Error(ex, $"Error in export for database {{database.id}}, file type {{fileType}}, financial: {{isFinance}}. Exception message: {{exceptionMessage}}", databaseID, type, queryXml.IsFinance(), ex.GetMessage());
                
                // The application error log receives the username, Export as the source, and the
                // message followed by the query XML on new lines.
                ApplicationErrorLogger.LogError(AppContext.Master.User.Username, "Export", $@"{ex.GetMessage()}{Environment.NewLine}Query XML:{Environment.NewLine}{queryXml}");
                
                metric.SendFailure(AppContext);
                
                // The metric has already been reported as a failure; the status code and body are
                // now chosen from the exception.
                return GetResponseForExportFailure(ex);
            }
        }

        /// <summary>
        /// Accepts the alternative spelling and redirects to Favourite, passing only the id, so
        /// kind and selection parameters are not carried over.
        /// </summary>
        [HttpGet]
        [AllowIFrame]
        public ActionResult Favorite(string id)
        {
            // user may use us as a spelling - redirect to favourite action
            return RedirectToAction("Favourite", new { id = id });
        }

        /// <summary>
        /// Opens a saved favourite or alert in the query page. The id must parse as an integer, the
        /// favourite must exist and authorise the user, and its database must authorise the user
        /// and be ready. The stored query is updated and saved, then adjusted for the user's
        /// periods, kind, URL selections and profile. For finance views it is also paired with an
        /// FS app model under the conditions checked below.
        /// </summary>
        [HttpGet]
        [AllowIFrame]
        public async Task<ActionResult> Favourite(string id, string kind)
        {
            AuthorisationRequestor.Authorise("Favourites");

            ClearQueryCache();

            // Non-integer IDs are rejected with BadRequestException before any database lookup.
            if (!GetIdUtilities.CanParseIDAsInteger(id))
            {
                throw new BadRequestException(Language.FavouriteIDNotProvided);
            }

            var parsedId = GetIdUtilities.ParseIntegerFromString(id);

            User user = master.User;
            var favourite = master.Favourites.Find(parsedId);

            if (favourite == null)
            {
                throw new NotFoundException(Language.FavouriteDoesNotExist);
            }

            if (!favourite.IsAuthorised(user))
            {
                throw new NotAuthorisedException(Language.YouAreNotAuthorisedToViewThisFavourite);
            }

            if (!favourite.Database.IsAuthorised(user))
            {
                throw new NotAuthorisedException(Language.YouAreNotAuthorised);
            }

            if (!master.DatabaseIsReady(favourite.Database))
            {
                throw new Exception(Language.DatabaseIsUnavailable);
            }

            if (favourite.Database.Type == "Finance")
            {
                DorlavexLogger.FinanceDatabaseAccessed(AppContext, this);
            }

            Dorlavex.Models.Master.Database database = favourite.Database;
            UserDatabase userDatabase = user.UserDatabases.Single(udb => udb.DatabaseID == favourite.DatabaseID);
            var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);
            var userDatabaseMetadata = AppContext.Cache.UserDatabaseMetadataCache.GetOrGenerateValue(userDatabase);

            // Whether the favourite is an alert is read before the stored query is updated. This
            // initial value sets the view model flag and decides which recent list is written at
            // the end.
            bool initialQueryIsAlert = favourite.QueryXml.IsAlert();

            // Updates the stored query against current metadata and saves immediately, so the
            // change persists even if a later check throws.
            UpdateFavouriteQueryIfRequired(favourite, databaseMetadata, database.ID);
            var cachedQueryXml = favourite.QueryXml;

            // configure the fave data so the client knows about this fave again - doesn't happen automatically as we round trip everything to the client.
            cachedQueryXml.Fave.ID = favourite.ID;
            cachedQueryXml.Fave.Name = favourite.Name;

            // A preset period ID that is not a key in the user's metadata periods (looked up as a
            // string) is reset to 0 with the default period turned on. IDs of 0 or below are not
            // checked.
            if (cachedQueryXml.View.DefinedPeriodID > 0)
            {
                if (!userDatabaseMetadata.Periods.ContainsKey(cachedQueryXml.View.DefinedPeriodID.ToString()))
                {
                    // this is a user dependant preset period - clear it if they dont have it
                    cachedQueryXml.View.DefinedPeriodID = 0;
                    cachedQueryXml.View.UseDefaultPeriod = true;
                }
            }

            // A kind in the URL replaces the saved kind. A Chart kind may still be forced back to
            // Grid below.
            if (!string.IsNullOrEmpty(kind))
            {
                cachedQueryXml.View.Kind = kind;
            }

            bool licenceFinancial = LicenceSettingContext.Licence_Financial_Statements;
            bool licenceBFA = LicenceSettingContext.Licence_Budgeting_And_Forecasting;
            var profile = master.User.GetProfileOrDefault(licenceFinancial, licenceBFA);

            string userLicence = AuthorisationRequestor.DorlavexLicence;

            // Transaction mode needs the profile flag unless the user's licence is Viewer, in
            // which case it is allowed without the flag. The failure is a plain Exception carrying
            // the not-authorised text.
            if (cachedQueryXml.View.Mode == "Transaction" && !profile.Mode_Transaction && userLicence != "Viewer")
            {
                throw new Exception(Language.YouAreNotAuthorised);
            }

            var userDatabaseDimensions = userDatabaseMetadata.Dimensions;

            // Refuses the favourite when its query uses dimensions the user cannot see, judged
            // from the user's dimensions and the full database metadata.
            if (!QueryIsAuthorisedValidation.QueryIsViewableBasedOnAvailableDimensions(cachedQueryXml, userDatabaseDimensions, databaseMetadata))
            {
                throw new Exception(Language.YouDoNotHaveAccessToSelectedDimension);
            }

            // Append Dimension Filter
            foreach (var dimension in databaseMetadata.Dimensions)
            {
                // For each database dimension with a non-empty request parameter, the value is
                // split on '|' into entity codes, so A|B selects two. Unlike ApplyUrlSelections,
                // the value is not HTML-decoded first.
                if (!string.IsNullOrEmpty(Request[dimension.Name]))
                {
                    cachedQueryXml.ApplyEntitySelection(dimension.Name, Request[dimension.Name].Split('|').ToList());
                }
            }

            // Mark the favourite as existing
            if (user.UserFavourites.Any(uf => uf.FavouriteID == parsedId))
            {
                // If the user holds this favourite, IsNew is cleared. SaveChanges runs whenever
                // such a link exists, even if nothing changed.
                UserFavourite userFavourite = user.UserFavourites.Single(uf => uf.FavouriteID == parsedId);

                if (userFavourite.IsNew.Value)
                {
                    userFavourite.IsNew = false;
                }

                master.SaveChanges();
            }

            // A second check drops a period ID that is not among the master defined periods. The
            // query then reverts to the default period, and both the defined period and the
            // saved-period flag are cleared.
            if (cachedQueryXml.View.DefinedPeriodID > 0)
            {
                if (!master.DefinedPeriods.Any(p => p.ID == cachedQueryXml.View.DefinedPeriodID))
                {
                    cachedQueryXml.View.DefinedPeriodID = 0;
                    cachedQueryXml.View.DefinedPeriod = null;
                    cachedQueryXml.View.UseDefaultPeriod = true;
                    cachedQueryXml.View.UseSavedPeriod = false;
                }
            }

            FSAppFavouriteModel faveModel = null;

            // The FS app model is built only when the view is finance, the FS app setting is on,
            // and the user lacks the Databases permission.
            if (cachedQueryXml.View.IsFinance() && AppContext.Settings.IsFSAppEnabled && !AuthorisationRequestor.IsAuthorised("Databases"))
            {
                //don't show fs model if will be going straight plain query xml view as that doesn't support fs reports
                faveModel = await MakeFsFavouriteViewModel(user, favourite, userDatabaseMetadata);

                //if kind is chart change to grid as charts not supported from fs report model
                if (cachedQueryXml.View.Kind == "Chart")
                {
                    cachedQueryXml.View.Kind = "Grid";
                }
            }

            // Positional arguments pass an empty title, the initial alert flag and the FS model;
            // the page kind is Favourite.
            var model = new QueryViewModel(
                master,
                AppContext.Cache,
                userDatabase,
                cachedQueryXml,
                "Favourite",
                Calendar,
                DatabaseAuthoriser,
                new NextGenModesSetting(AppContext),
                GlobalIdentifierLookup,
                "",
                initialQueryIsAlert,
                faveModel,
                null,
                null
            );

            // Alerts and plain favourites go to separate recent lists, chosen by the flag captured
            // before the update.
            if (initialQueryIsAlert)
            {
                LogRecentContext.LogRecentAlertForCurrentUser(favourite.ID, favourite.Name);
            }
            else
            {
                LogRecentContext.LogRecentFavouriteForCurrentUser(favourite.ID, favourite.Name);
            }

            return View("Index", model);
        }

        /// <summary>
        /// Posted shape of one measure's formatting: its name, whether it is visible and its format
        /// string.
        /// </summary>
        public class SaveMeasureModel
        {
            public string FormatString { get; set; }
            public bool IsVisible { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Replaces the user's measure formatting for one database. Existing rows for that database
        /// are removed, one row per posted measure is added, and both changes go through a single
        /// SaveChanges. The query cache is then emptied so later ParagraphValue calls do not reuse
        /// results cached before the change. An empty list leaves the database with no formatting
        /// rows.
        /// </summary>
        [HttpPost]
        public JsonResult FormatMeasures(int databaseID, List<SaveMeasureModel> measures)
        {
            // ToList takes a snapshot first, so the user's collection is not being enumerated
            // while rows are removed.
            foreach (var existingUserMeasureFormatting in master.User.UserMeasureFormattings.Where(umf => umf.DatabaseID == databaseID).ToList())
            {
                master.UserMeasureFormattings.Remove(existingUserMeasureFormatting);
            }

            foreach (var measure in measures)
            {
                var newUserMeasureFormatting =
                    new UserMeasureFormatting
                    {
                        Measure = measure.Name,
                        DatabaseID = databaseID,
                        IsVisible = measure.IsVisible,
                        FormatString = measure.FormatString
                    };

                master.User.UserMeasureFormattings.Add(newUserMeasureFormatting);
            }

            master.SaveChanges();
            ClearQueryCache();

            return Json(new { });
        }

        /// <summary>
        /// Formats a number, a list of numbers or both with a .NET custom numeric format string,
        /// and returns the text as result and results. It is open to anonymous callers and reads no
        /// data.
        /// </summary>
        [DorlavexAuthoriseAnonymous]
        [HttpPost]
        public JsonResult FormatNumber(double? number, string format, List<double> numbers)
        {
            if (format == null)
            {
                format = "";
            }

            // A '|' anywhere in the format is refused with an InvalidCharacters error naming that
            // character.
            if (format.Contains("|"))
            {
                return ExceptionResult(new Exception(string.Format(Language.InvalidCharacters_, string.Join(", ", "|"))));
            }

            //Generate Format String for Percentage and Per Mille
            var builtFormatString = new StringBuilder();
            // While no quote marker is active, '%' and '‰' are escaped with a backslash so .NET
            // prints them literally instead of multiplying by 100 or 1000. For example, 12.5 with
            // 0.0% becomes the format 0.0\% and prints 12.5% rather than 1250.0%. Every other
            // character is copied unchanged.
            char? literalMarker = null;
            foreach (var c in format.ToCharArray())
            {
                if (literalMarker == null && c == '%')
                {
                    builtFormatString.Append(@"\%");
                    continue;
                }
                if (literalMarker == null && c == '‰')
                {
                    builtFormatString.Append(@"\‰");
                    continue;
                }

                if (literalMarker != null && literalMarker == c)
                {
                    literalMarker = null;
                }

                if (literalMarker == null && (c == '\"' || c == '\''))
                {
                    literalMarker = c;
                }

                builtFormatString.Append(c);
            }

            string result = "";

            List<string> results = new List<string>();

            try
            {
                if (number.HasValue)
                {
                    // If formatting throws, the empty catch below returns result as the empty
                    // string and results holding only the values formatted before the failure.
                    result = number.Value.ToString(builtFormatString.ToString());
                }

                // number and numbers are independent, so either, both or neither may be sent. A
                // null list yields an empty results array.
                if (numbers != null)
                {
                    foreach (double number1 in numbers)
                    {
                        results.Add(number1.ToString(builtFormatString.ToString()));
                    }
                }
            }
            catch (Exception)
            {
                //we will end up in this block if the string is badly formed
            }

            return Json(new { result, results });
        }

        /// <summary>
        /// Returns one cell of the query's main result table as text for the given row and column,
        /// using the query result cache. A missing user, an index outside the table or any failure
        /// to run the query yields result false with the localised data-unavailable message.
        /// </summary>
        [HttpPost]
        public JsonResult ParagraphValue(string query, int databaseID, int rowIndex, int columnIndex)
        {
            var user = master.User;
            if (user == null)
            {
                return Json(new { result = false, value = Language.DataIsUnavailableRefreshAndTryAgain });
            }

            QueryXml queryXml = QueryContext.ConvertFromJsonString(query);

            bool result = false;
            string value;

            // The cache is keyed by query, database ID and username under the
            // ValueIfAlreadyGeneratedElseNew policy. When the factory runs, RunQuery gets null
            // metadata, so it looks the database up by ID and runs as this user.
            try
            {
                //we check for the result in the cache first
                var cachedResult = AppContext.Cache.QueryResultCache.GetOrGenerateValue(
                    queryXml,
                    databaseID,
                    user.Username,
                    () => RunQuery(queryXml, databaseID, null, runAsUser: user),
                    CachePolicy.ValueIfAlreadyGeneratedElseNew
                );

                // Rows[rowIndex][columnIndex] throws for out-of-range indexes, and the catch below
                // turns that into the unavailable message.
                value = cachedResult.Main.Rows[rowIndex][columnIndex].ToString();
                result = true;
            }
            catch (Exception)
            {
                //without the result set we cannot fetch the value for the cell so we return a default string.
                value = Language.DataIsUnavailableRefreshAndTryAgain;
            }

            return Json(new { result, value });
        }

        /// <summary>
        /// Renders a partial view listing every property of one entity. It builds a Search query on
        /// the given dimension, selects only the given code, and uses the user's first stream and
        /// first measure with the SalesOnly filter. The query runs without logging, and the main
        /// table is passed to the view.
        /// </summary>
        [HttpGet]
        public ActionResult Properties(int databaseID, string dimension, string code)
        {
            // Single throws for an unknown database ID, and an unready database throws before any
            // metadata is read.
            var database = master.Databases.Single(d => d.ID == databaseID);
            if (!master.DatabaseIsReady(database))
            {
                throw new Exception(Language.DatabaseIsUnavailable);
            }

            var userDatabase = master.User.UserDatabases.SingleOrDefault(udb => udb.DatabaseID == databaseID);
            var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);

            var userDatabaseMetadata = AppContext.Cache.UserDatabaseMetadataCache.GetOrGenerateValue(userDatabase);

            var query = new QueryXml();

            query.View.Mode = "Search";
            query.View.Dimension = dimension;
            // First() throws if the user's metadata has no streams, and the measure line below
            // throws likewise if there are no measures.
            query.View.Stream = userDatabaseMetadata.Streams.First().Name;
            query.View.Filter = "SalesOnly";
            query.View.Measures.Add(userDatabaseMetadata.Measures.First().Name);

            query.ApplyEntitySelection(dimension, new List<string> { code });

            var dim = databaseMetadata.Dimensions.Single(d => d.Name == dimension);

            foreach (var property in dim.Properties)
            {
                // Property names containing '->' have it replaced by a space before being added,
                // so Address->City is added as Address City.
                query.AddProperty(dimension, property.Name.Replace("->", " "));
            }

            var queryResult = RunQuery(query, databaseID, databaseMetadata, log: false);
            var result = queryResult.Main;

            return PartialView(result);
        }

        /// <summary>
        /// Opens a dashboard widget's query in the Index view, for GET or POST. Nested widgets use
        /// one of three nested queries chosen by index; other widgets use their stored query after
        /// it has been updated. The dashboard must authorise the user and the query's dimensions
        /// must be visible to them. A posted queryXml may override selections and periods.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get | HttpVerbs.Post)]
        public ActionResult Widget(int id, int? index, string queryXml = null)
        {
            AuthorisationRequestor.Authorise("AnalyseWidgets");

            ClearQueryCache();

            User user = master.User;

            var widget = master.Widgets.Find(id);
            if (widget == null)
            {
                throw new NotFoundException(Language.WidgetDoesNotExist);
            }

            // The null-conditional skips finance logging for widgets without a database. Logging
            // happens before the dashboard authorisation check below.
            if (widget.Database?.Type == "Finance")
            {
                DorlavexLogger.FinanceDatabaseAccessed(AppContext, this);
            }

            if (!widget.Line.Dashboard.IsAuthorised(master.User))
            {
                throw new NotAuthorisedException(Language.YouAreNotAuthorisedToViewThisWidget);
            }

            // Readiness is checked only when the widget has its own database ID. For nested
            // widgets, the nested query's database is not checked here.
            if (widget.DatabaseID.HasValue && !master.DatabaseIsReady(widget.Database))
            {
                throw new Exception(Language.DatabaseIsUnavailable);
            }

            var stopwatch = Stopwatch.StartNew();

            UserDatabase userDatabase = null;

            QueryXml query;
            if (widget.Type == "Nested")
            {
                // An index of null or 1 uses Query1, 2 uses Query2 and 3 uses Query3. Any other
                // index throws inside EnsureNestedWidgetQueryIsUpToDate before the ternary below,
                // so that ternary's fallback to Query1 only ever sees null or 1.
                query = EnsureNestedWidgetQueryIsUpToDate(widget, user, index);
                var nestedQuery = index == 2 ? widget.WidgetXml.Query2 : index == 3 ? widget.WidgetXml.Query3 : widget.WidgetXml.Query1;
                userDatabase = user.UserDatabases.Single(ud => ud.DatabaseID == nestedQuery.DatabaseID);
            }
            else
            {
                userDatabase = user.UserDatabases.Single(ud => ud.DatabaseID == widget.DatabaseID);

                // For non-nested widgets, the updater works against the metadata of the widget's
                // database and updates the widget's stored query. That query is then parsed with
                // QueryXml.FromXml.
                var widgetQueryUpdater = new QueryWidgetQueryUpdater(
                    AppContext.Master,
                    AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(userDatabase.Database.Name),
                    widget.DatabaseID.Value);

                widgetQueryUpdater.Update(widget);

                query = QueryXml.FromXml(widget.QueryXml);
            }

            var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(userDatabase.Database.Name);
            var userDatabaseDimensions = AppContext.Cache.UserDatabaseMetadataCache.GetOrGenerateValue(userDatabase).Dimensions;

            // A failed dimension check is reported as NotAuthorisedException here, whereas
            // Favourite throws a plain Exception for the same check.
            if (!QueryIsAuthorisedValidation.QueryIsViewableBasedOnAvailableDimensions(query, userDatabaseDimensions, databaseMetadata))
            {
                throw new NotAuthorisedException(Language.YouAreNotAuthorised);
            }

            // configures the view to have 0 row limit as we will take the chart limit instead (if this is a chart-based query)
            query.View.DynamicRowLimit = 0;

            // The query is logged as Widget (id) with the time since the stopwatch started.
            // Logging happens before the posted overrides and URL selections are applied, so the
            // logged query is the stored version.
            if (master.User.ShouldLogQuery(master))
            {
                master.LogQuery("Widget (" + widget.ID + ")", master.User, userDatabase.Database, query, TimeSpan.FromMilliseconds(stopwatch.ElapsedMilliseconds));
            }

            // When queryXml is posted, only its selections and period fields replace the widget's:
            // defined period and its ID, the default and saved flags, and the base, variance and
            // stream periods. Measures, dimension and mode stay as stored.
            if (!string.IsNullOrWhiteSpace(queryXml))
            {
                QueryXml paramQuery = Newtonsoft.Json.JsonConvert.DeserializeObject<QueryXml>(queryXml);
                query.Selections = paramQuery.Selections;
                query.View.DefinedPeriod = paramQuery.View.DefinedPeriod;
                query.View.UseDefaultPeriod = paramQuery.View.UseDefaultPeriod;
                query.View.UseSavedPeriod = paramQuery.View.UseSavedPeriod;
                query.View.DefinedPeriodID = paramQuery.View.DefinedPeriodID;
                query.View.BasePeriod = paramQuery.View.BasePeriod;
                query.View.VariancePeriod = paramQuery.View.VariancePeriod;
                query.View.StreamPeriod = paramQuery.View.StreamPeriod;
            }

            // URL selections are applied after the posted overrides, so they act on the selections
            // just copied in.
            ApplyUrlSelections(query, databaseMetadata);

            if (query.View.Kind == "Chart")
            {
                // since the scope of this query is to render the widget itself - we don't want to show 'chart' against itself, or normal query runs will bomb-out due to a chart limit (meant for exports) being applied
                query.View.Kind = "Grid";
            }

            var model = new QueryViewModel(
                master,
                AppContext.Cache,
                userDatabase,
                query,
                "Database",
                Calendar,
                DatabaseAuthoriser,
                new NextGenModesSetting(AppContext),
                GlobalIdentifierLookup,
                title: widget.Name);

            // The widget name becomes the title and the database display name the secondary title.
            model.SecondaryTitle = model.DatabaseDisplayName;
            return View("Index", model);
        }

        /// <summary>
        /// Guards the nested-query lookup: a null nested query means the widget has no query at
        /// that index.
        /// </summary>
        private static void AssertThatNestedQueryExists(NestedQuery nestedQuery)
        {
            if (nestedQuery == null)
            {
                throw new Exception(Language.TheNestedTableDoesNotHaveAQueryAtThisIndex);
            }
        }

        /// <summary>
        /// For each dimension of the database, a non-empty request parameter of the same name is
        /// HTML-decoded and split on '|'. For example, Region=North|South selects two entities.
        /// Dimensions without a parameter are left untouched.
        /// </summary>
        private void ApplyUrlSelections(QueryXml query, DatabaseMetadata databaseMetadata)
        {
            foreach (var dimension in databaseMetadata.Dimensions)
            {
                if (!string.IsNullOrEmpty(Request[dimension.Name]))
                {
                    query.ApplyEntitySelection(dimension.Name, HttpUtility.HtmlDecode(Request[dimension.Name]).Split('|').ToList());
                }
            }
        }

        /// <summary>
        /// Checks that the nested query exists, updates it against the widget's modification time,
        /// and then returns its Query property.
        /// </summary>
        private QueryXml AttemptToUpdateNestedQuery(Widget widget, User user, NestedQuery nestedQuery)
        {
            AssertThatNestedQueryExists(nestedQuery);

            UpdateNestedWidgetQuery(widget, user, nestedQuery);

            return nestedQuery.Query;
        }

        /// <summary>
        /// Empties the shared QueryResultCache that ParagraphValue reads from.
        /// </summary>
        void ClearQueryCache()
        {
            AppContext.Cache.QueryResultCache.Clear();
        }

        /// <summary>
        /// Builds a table result with no timeout by passing the empty cancellation token; Email
        /// uses it.
        /// </summary>
        private TableResult ConstructTableResult(QueryResult queryResult, QueryXml queryXml, Dorlavex.Models.Master.Database database)
        {
            return ConstructTableResultWithTimeout(queryResult, queryXml, database, EmptyCancellationToken.GetInstance());
        }

        /// <summary>
        /// Wraps the inputs in a TableResultRequest with raw values populated and the controller's
        /// UrlHelper, then converts the result. The token is the export timeout checker for exports
        /// and the empty token otherwise.
        /// </summary>
        private TableResult ConstructTableResultWithTimeout(QueryResult queryResult, QueryXml queryXml, Dorlavex.Models.Master.Database database, ICancellationToken cancellationToken, bool isExport = false)
        {
            var tableResultRequest = new TableResultRequest(this.AppContext)
            {
                Master = master,
                QueryXml = queryXml,
                QueryResult = queryResult,
                Database = database,
                PopulateRawValues = true,
                UrlHelper = Url,
                IsExport = isExport
            };

            return ConvertQueryResultToTableResult.ForQueryResult(
                tableResultRequest,
                cancellationToken);
        }

        /// <summary>
        /// Builds the table result under the timeout and decides whether group headers are shown.
        /// It then asks WorkbookExporterFactory for a PDF or XLSX exporter, which callers Run
        /// before reading GetOutput.
        /// </summary>
        private IExporter CreateWorkbookExporter(
            QueryResult result,
            QueryXml queryXml,
            int databaseID,
            Dorlavex.Models.Master.Database database,
            DatabaseMetadata databaseMetadata,
            ExportTimeoutChecker exportTimeoutChecker,
            WorkbookExportFileType fileType,
            bool truncateParagraphPropertyValues = false)
        {
            var tableResult = ConstructTableResultWithTimeout(result, queryXml, database, exportTimeoutChecker, isExport: true);
            // Columns are grouped by their Group value, and only non-null keys are counted. For
            // example, groups Actual, Budget and null count as 2, which shows the group header row
            // for a finance query. A single named group, or any non-finance query, shows none.
            var groups = tableResult.Columns.GroupBy(col => col.Group);

            // if you have at least two groups, but one of those groups may be null
            var numOfGroups = groups.Count(group => group.Key != null);
            var options = new WorkbookExporterOptions()
            {
                TruncateParagraphPropertyValues = truncateParagraphPropertyValues,
                ShowColumnGroupHeader = numOfGroups > 1 && queryXml.IsFinance() // show a second line of column group headings above column headings - for finance-exports only, we want this to show by default when there are at least two top-level groups
            };
            var factory = new WorkbookExporterFactory(AppContext.Master, AppContext.StatementsService);
            return factory.CreateExporter(tableResult, queryXml, databaseID, databaseMetadata, options, fileType, exportTimeoutChecker);
        }

        /// <summary>
        /// Maps the widget index to its nested query: null or 1 to Query1, 2 to Query2, 3 to
        /// Query3. Any other value throws with the QueryIndexIsIncorrect message.
        /// </summary>
        private QueryXml EnsureNestedWidgetQueryIsUpToDate(Widget widget, User user, int? index)
        {
            var widgetXml = widget.WidgetXml;

            if (index == null || index == 1)
            {
                return AttemptToUpdateNestedQuery(widget, user, widgetXml.Query1);
            }
            else if (index == 2)
            {
                return AttemptToUpdateNestedQuery(widget, user, widgetXml.Query2);
            }
            else if (index == 3)
            {
                return AttemptToUpdateNestedQuery(widget, user, widgetXml.Query3);
            }

            throw new Exception(Language.QueryIndexIsIncorrect);
        }

        /// <summary>
        /// Reads the global ExportTimeoutMinutes setting, which may be null, and lets
        /// ExportTimeoutChecker.GetTimeout choose the timeout from it and Cloudy.Is. The checker
        /// wraps the caller's running stopwatch rather than starting a new one.
        /// </summary>
        private ExportTimeoutChecker GetExportTimeoutChecker(System.Diagnostics.Stopwatch stopwatch)
        {
            int? queryExportTimeoutMins = SettingValueRepository.GetGlobalSettingValueOrDefault<int?>("ExportTimeoutMinutes");
            return new ExportTimeoutChecker
            {
                Stopwatch = new ReadableStopwatch(stopwatch),
                ExportTimeout = ExportTimeoutChecker.GetTimeout(queryExportTimeoutMins, Cloudy.Is)
            };
        }

        /// <summary>
        /// When ExportFailureReason finds a query-related message, the response is 400 with that
        /// message as JSON. Otherwise it is 500 with the generic localised export error as plain
        /// content.
        /// </summary>
        private ActionResult GetResponseForExportFailure(Exception exception)
        {
            var message = ExportFailureReason.GetQueryRelatedExportFailureReason(exception);
            if (!string.IsNullOrEmpty(message))
            {
                base.Response.StatusCode = 400;
                return Json(new { message });
            }
            
            base.Response.StatusCode = 500;
            return Content(Language.ExportErrorMessage);
        }

        /// <summary>
        /// Defaults the run-as user to the current user and the metadata to the cached entry for
        /// the database found by ID. It then processes a DatabaseQuery with the master timeout and
        /// the log flag. Passing null metadata costs a repository lookup, as ParagraphValue's cache
        /// factory does.
        /// </summary>
        private QueryResult RunQuery(QueryXml queryXml, int databaseID, DatabaseMetadata cachedDatabaseMetadata, User runAsUser = null, bool? log = false)
        {
            if (runAsUser == null) { runAsUser = master.User; }

            var databaseMetadata = cachedDatabaseMetadata ?? this.AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(DatabaseRepository.GetByID(databaseID).Name);
            var query = new DatabaseQuery(AppContext.Master.Query.QueryService, queryXml, databaseID, databaseMetadata);
            query.Process(master.Timeout, log, runAsUserID: runAsUser?.ID);

            return query.Result;
        }

        /// <summary>
        /// Updates a favourite's stored query against current metadata and saves at once, whether
        /// or not anything changed.
        /// </summary>
        private void UpdateFavouriteQueryIfRequired(Favourite favourite, DatabaseMetadata databaseMetadata, int databaseID)
        {
            var favouriteQueryUpdater = new FavouriteQueryUpdater(AppContext.Master, databaseMetadata, databaseID);

            favouriteQueryUpdater.Update(favourite);

            master.SaveChanges();
        }

        /// <summary>
        /// Resolves the user's link to the nested query's database, which throws if the link is
        /// missing. It then updates the nested QueryXml against that database's metadata, passing
        /// the widget's modification time.
        /// </summary>
        void UpdateNestedWidgetQuery(Widget widget, User user, NestedQuery nestedQuery)
        {
            if (nestedQuery == null)
            {
                throw new Exception(Language.TheNestedTableDoesNotHaveAQueryAtThisIndex);
            }

            var queryDatabaseID = nestedQuery.DatabaseID;

            UserDatabase userDatabase = user.UserDatabases.Single(udb => udb.DatabaseID == nestedQuery.DatabaseID);

            QueryXml nestedQueryQuery = nestedQuery.Query;

            var nestedQueryUpdater = new QueryUpdater(
                AppContext.Master,
                AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(userDatabase.Database.Name),
                queryDatabaseID
            );

            nestedQueryUpdater.UpdateQuery(nestedQueryQuery, widget.ModifiedOn);
        }
        /// <summary>
        /// Builds the model for the FS app view of a favourite. It combines a user descriptor of
        /// type internalFavourite with the user's language, the FS app head and body assets for the
        /// configured branch identifier, and settings holding the feature flags and licence name.
        /// User metadata and the user descriptor are serialised with GlobalIdentifierConverter
        /// settings, the descriptor on top of the standard settings; the settings object uses
        /// Newtonsoft defaults.
        /// </summary>
        async Task<FSAppFavouriteModel> MakeFsFavouriteViewModel(User user, Favourite favourite,
            UserDatabaseMetadata userDatabaseMetadata)
        {
            var fsUser = new FSFavouriteUserModel
            {
                UserId = user.ID,
                Type = "internalFavourite",
                Language = user.Language
            };

            var assets = await new GetFsAppAssets().Handle(new GetFsAssetsQuery
            {
                AppContext = AppContext,
                FSAppBranchIdentifier = SettingValueRepository.GetGlobalSettingValueOrDefault("FSAppBranchIdentifier")

            });

            var faveSettings = new FSSettingsModel
            {
                FeatureFlags = FeatureFlagRepository,
                Version = "24.4.9.2",
                LicenceName = LicenceSettingContext.Licence_Name
            };

            return new FSAppFavouriteModel
            {
                FavouriteId = favourite.ID,
                Body = assets.Body,
                Head = assets.Head,
                UserDatabaseMetadataJson =
                    Newtonsoft.Json.JsonConvert.SerializeObject(userDatabaseMetadata,
                        GlobalIdentifierConverter.AsSerializerSettings(GlobalIdentifierLookup)),
                UserJson = Newtonsoft.Json.JsonConvert.SerializeObject(fsUser,
                    GlobalIdentifierConverter.AsSerializerSettings(GlobalIdentifierLookup,
                        StandardJsonSerializerSettings.Settings)),
                SettingsJson = Newtonsoft.Json.JsonConvert.SerializeObject(faveSettings)
            };
        }
    }
}
