/*
 * Runs a statement export. It executes the request's query against a database with no row limit,
 * turns the result into a table result, builds a workbook exporter for the chosen file type, and
 * returns the output bytes as a downloadable HTTP attachment. A single stopwatch starts before the
 * query, and both the export metric and the timeout checker read it, so query time counts toward
 * the export timeout. The metric is filled in step by step and is told of success only after the
 * response is built. If any step throws, SendSuccess is not reached.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Dorlavex.Exports;
using Dorlavex.Exports.Workbooks;
using Dorlavex.Models;
using Dorlavex.Models.ProcessedQueryResult;
using Dorlavex.Models.QueryExporters;
using Dorlavex.Query.ExecutionHelper;
using Dorlavex.QueryModels;
using System;
using System.Diagnostics;
using System.Web.Mvc;
using Dorlavex.Database.Metadata;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Query;
using Shared.CQS;
using Shared.StopwatchReaders;

namespace Dorlavex.Controllers.API.Databases.Query
{
    /// <summary>
    /// Carries everything the handler needs, including the caller's AppContext, because the handler
    /// itself holds no request state.
    /// </summary>
    public class RunStatementExportQuery : IQuery<Task<HttpResponseMessage>>
    {
        public AppContext AppContext { get; set; }
        public int DatabaseID { get; set; }
        public CreateExportMetric ExportMetric { get; set; }
        public StatementExportRequest ExportRequest { get; set; }
    }

    public class RunStatementExport : IQueryHandler<RunStatementExportQuery, Task<HttpResponseMessage>>
    {
        public async Task<HttpResponseMessage> Handle(RunStatementExportQuery query)
        {
            var exportRequest = query.ExportRequest;
            var databaseID = query.DatabaseID;
            // The master database record supplies the title for the metric and the name used as
            // the metadata cache key.
            var masterDatabase = query.AppContext.Master.DatabaseRepository.GetByID(databaseID);

            var exportFileType = exportRequest.ExportFileType;
            query.ExportMetric
                .WithDatabaseName(masterDatabase.Title);

            var databaseMetadata = query.AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(masterDatabase.Name);
            var stopwatch = Stopwatch.StartNew();
            var readableStopWatch = new ReadableStopwatch(stopwatch);
            query.ExportMetric.WithStopwatch(readableStopWatch);
            // Exports take every row: the view's row limit is switched off on the request's query
            // before it runs.
            exportRequest.Query.View.LimitRows = false;
            var queryResult = RunQuery(query.AppContext, exportRequest.Query, databaseID, databaseMetadata);
            query.ExportMetric.WithQueryResult(queryResult);

            var systemSettings = query.AppContext.Master.SystemSettingsRepository;
            // The checker is built after the query has run but reads the same stopwatch, so time
            // already spent on the query counts toward the timeout.
            var exportTimeoutChecker = GetExportTimeoutChecker(systemSettings, stopwatch);
            var exportHandler = await CreateWorkbookExporter(query.AppContext, queryResult, exportRequest.Query, databaseID, databaseMetadata, exportRequest, exportTimeoutChecker, exportFileType);
            // The exporter runs synchronously once it is created, and GetOutput yields the file
            // bytes.
            var exportStatement = exportHandler.Run();
            var output = exportStatement.GetOutput();

            query.ExportMetric.WithFile(output);

            var response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(output) };
            // The file name joins the localised Export label, the current user's date and time to
            // the second, and the type's extension. Two exports in the same second therefore get
            // the same name.
            var filename = $"{Language.Export}-{query.AppContext.Master.DateTimeNowForCurrentUser():yyyyMMdd-HHmmss}{exportFileType.GetFileExtension()}";

            // An attachment disposition makes browsers download the file rather than display it.
            response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = filename };
            response.Content.Headers.ContentType = new MediaTypeHeaderValue(exportFileType.GetMediaType());

            query.ExportMetric.SendSuccess(query.AppContext);

            return response;
        }

        /// <summary>
        /// Loads the database record through the master singleton and converts the query result
        /// into a table result with raw values populated and the export flag passed on. The token
        /// it is given is the export timeout checker, so the conversion can consult the export
        /// timeout.
        /// </summary>
        async Task<TableResult> ConstructTableResultWithTimeout(
            AppContext appContext,
            QueryResult queryResult,
            QueryXml queryXml,
            int databaseID,
            Shared.Threading.ICancellationToken cancellationToken,
            bool isExport = false)
        {
            var oldMaster = DorlavexMaster.Instance();
            var database = await oldMaster.Databases.FindAsync(databaseID);

            var request = new TableResultRequest(appContext)
            {
                Master = oldMaster,
                QueryXml = queryXml,
                QueryResult = queryResult,
                Database = database,
                PopulateRawValues = true,
                UrlHelper = new UrlHelper(),
                IsExport = isExport
            };

            // Only the database lookup is awaited; the conversion itself runs synchronously.
            var tableResult = ConvertQueryResultToTableResult.ForQueryResult(request, cancellationToken);
            return tableResult;
        }

        async Task<IExporter> CreateWorkbookExporter(AppContext appContext, QueryResult result, QueryXml queryXml, int databaseID, DatabaseMetadata databaseMetadata,StatementExportRequest exportRequest, ExportTimeoutChecker exportTimeoutChecker, WorkbookExportFileType fileType)
        {
            var tableResult = await ConstructTableResultWithTimeout(appContext, result, queryXml, databaseID, exportTimeoutChecker, true);
            // Paragraph property values are always truncated in exports, while style and
            // column-group-header settings come from the request.
            var exportOptions = new WorkbookExporterOptions
            {
                TruncateParagraphPropertyValues = true,
                UserStyleSettings = exportRequest.ExportOptions.UserStyleSettings,
                ShowColumnGroupHeader = exportRequest.ExportOptions.ShowColumnGroupHeader
            };

            var workbookExporterFactory = new WorkbookExporterFactory(appContext.Master, appContext.StatementsService);

            var exporter = workbookExporterFactory.CreateExporter(
                tableResult,
                queryXml,
                databaseID,
                databaseMetadata,
                exportOptions,
                fileType,
                exportTimeoutChecker,
                exportRequest.StatementExportOptions);

            return exporter;
        }

        ExportTimeoutChecker GetExportTimeoutChecker(Dorlavex.Master.Repositories.ISystemSettingRepository systemSettings,Stopwatch stopwatch)
        {
            // Timeout minutes come from system settings. GetTimeout also takes Cloudy.Is, so the
            // effective limit can depend on that flag.
            var timeoutMinutes = systemSettings.Export_Timeout_Minutes;
            // This second ReadableStopwatch wraps the same Stopwatch, so it reads the same elapsed
            // time as the metric's wrapper.
            var reader = new ReadableStopwatch(stopwatch);

            return new ExportTimeoutChecker
            {
                Stopwatch = reader,
                ExportTimeout = ExportTimeoutChecker.GetTimeout(timeoutMinutes, Cloudy.Is)
            };
        }

        QueryResult RunQuery(AppContext appContext, QueryXml queryXml, int databaseID, DatabaseMetadata databaseMetadata)
        {
            var query = new DatabaseQuery(appContext.Master.Query.QueryService, queryXml, databaseID, databaseMetadata);
            // Process is called with all five arguments null, and the result is read from
            // query.Result afterwards.
            query.Process(null, null, null, null, null);

            return query.Result;
        }
    }
}
