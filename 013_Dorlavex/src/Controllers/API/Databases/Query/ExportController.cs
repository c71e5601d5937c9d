/*
 * Exposes a POST endpoint that exports a financial statement for one database. First it starts an
 * export metric. Then it checks read access, that the database is ready, the profile setting for
 * the file type and the Financial Statements licence. These checks run outside the try block, so
 * their exceptions reach the framework instead of producing the JSON error below. Inside the try,
 * model validation and RunStatementExport run. Any failure there is logged twice, sent as a metric
 * failure and turned into a JSON error response.
 */
using NLog;
using Dorlavex.Controllers.Exceptions;
using Dorlavex.Exports.Workbooks;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.Models.QueryExporters;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Results;
using Dorlavex.MultiLingual.LanguageResources;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Web.ActionFilters;

namespace Dorlavex.Controllers.API.Databases.Query
{
    [RoutePrefix("api/databases/{databaseID}/query/export")]
    public class ExportController : BaseApiController
    {
        private static readonly Logger s_logger = LogManager.GetCurrentClassLogger();
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        public ILicenceSettingContext LicenceSettingContext { get; }
        private IApplicationErrorLogger ApplicationErrorLogger { get; }
        private IDatabaseRepository DatabaseRepository { get; }

        public ExportController(IDatabaseAuthoriser databaseAuthoriser, ILicenceSettingContext licenceSettingContext, IApplicationErrorLogger applicationErrorLogger, IDatabaseRepository databaseRepository)
        {
            DatabaseAuthoriser = databaseAuthoriser;
            LicenceSettingContext = licenceSettingContext;
            ApplicationErrorLogger = applicationErrorLogger;
            DatabaseRepository = databaseRepository;
        }

        [Route("statement")]
        [HttpPost]
        [WebApiLanguageFilter]
        public async Task<IHttpActionResult> ExportStatement(int databaseID, [FromBody] StatementExportRequest request)
        {
            // Recording starts before the checks, and a check that throws leaves the metric
            // without a failure being sent.
            CreateExportMetric exportMetric = CreateExportMetric.StartMetricRecording(request.ExportFileType.ToString()); 
            AuthoriseStatementExportRequest(databaseID, request.ExportFileType); 
            EnsureFinancialStatementsLicenseIsPresent(); 
            try
            {
                // A model-state failure throws NotValidException inside the try, which
                // GetResponseForExportFailure turns into a 400 carrying that exception's message.
                EnsureInputsAreValid();
                var result = await new RunStatementExport().Handle(new RunStatementExportQuery
                {
                    AppContext = AppContext,
                    DatabaseID = databaseID,
                    ExportRequest = request,
                    ExportMetric = exportMetric
                });
                return ResponseMessage(result);
            }
            catch (Exception x)
            {
                // The financial flag is the constant true because this action only exports
                // statements.
                s_logger.Error(x, "Error in export for database {database.id}, file type {fileType}, financial: {isFinance}. Exception message: {exceptionMessage}", databaseID, request.ExportFileType, true, x.GetMessage(true, true));
                // The request's query XML is appended after the exception message in the
                // application error log.
                ApplicationErrorLogger.LogError($"{x.GetMessage(true, true)}{Environment.NewLine}Query XML:{Environment.NewLine}{request.Query}", "Export");
                exportMetric.SendFailure(AppContext);
                return GetResponseForExportFailure(x);
            }
        }

        /// <summary>
        /// Each check throws on failure, so later checks run only once read access is granted and
        /// the database is ready.
        /// </summary>
        private void AuthoriseStatementExportRequest(int databaseID, WorkbookExportFileType fileType)
        {
            DatabaseAuthoriser.AuthoriseReadByID(databaseID); 
            // An unready database fails with a plain Exception carrying the localised unavailable
            // message.
            if (!DatabaseRepository.IsDatabaseReady(databaseID)) throw new Exception(Language.DatabaseIsUnavailable); 
            AppContext.Master.Authorise(fileType.GetRelevantProfileSetting());
        }

        private void EnsureFinancialStatementsLicenseIsPresent()
        {
            if (!LicenceSettingContext.Licence_Financial_Statements) throw new NotAuthorisedException();
        }

        private void EnsureInputsAreValid()
        {
            if (!ModelState.IsValid) throw new NotValidException();
        }

        /// <summary>
        /// Starts as a 500 with a generic localised message. When ExportFailureReason recognises
        /// the exception, its reason becomes the message and the status becomes 400. For example,
        /// an ExportTimeoutException returns 400 with the timeout's own message.
        /// </summary>
        private IHttpActionResult GetResponseForExportFailure(Exception exception)
        {
                var statusCode = HttpStatusCode.InternalServerError;
                var reason = ExportFailureReason.GetQueryRelatedExportFailureReason(exception);
                string message = Language.ExportErrorMessage;
                if (!string.IsNullOrEmpty(reason))
                {
                    message = reason;
                    statusCode = HttpStatusCode.BadRequest;
                }

                return Content(statusCode, new { Message = message }, new JsonMediaTypeFormatter());
        }
    }
}
