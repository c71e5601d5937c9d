/*
 * Chooses the exporter for a query's table result. Customisable statements, and trial balances
 * when the FS app feature flag is on, get a finance statement exporter; every other query gets a
 * plain WorkbookExporter. The statement path builds a WorkbookExportRequest carrying the user's
 * name, the print time and a finance query information generator, and loads statement details
 * through StatementsService. The public static overload then picks the concrete exporter by
 * statement type, and it can also be called directly with a prepared request and details.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dorlavex.Constants;
using Dorlavex.Database;
using Dorlavex.Database.Metadata;
using Dorlavex.Exports;
using Dorlavex.Exports.Information;
using Dorlavex.Exports.Workbooks;
using Dorlavex.Exports.Workbooks.FinancialStatements;
using Dorlavex.FS;
using Dorlavex.FS.Models;
using Dorlavex.Master;
using Dorlavex.ProcessedQueryResult;
using Dorlavex.ProcessedQueryResult.ResultModels;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;
using Dorlavex.Query.Finance.QueryParsing;

using Shared.Threading;

namespace Dorlavex.Models.QueryExporters
{
    public class WorkbookExporterFactory
    {
        public WorkbookExporterFactory(MasterContext masterContext, StatementsService statementsService)
        {
            this.MasterContext = masterContext;
            this.StatementsService = statementsService;
        }

        StatementsService StatementsService { get; }
        MasterContext MasterContext { get; }

        public IExporter CreateExporter(TableResult tableResult, QueryXml queryXml, int databaseID, DatabaseMetadata databaseMetadata, WorkbookExporterOptions options, WorkbookExportFileType fileType, ExportTimeoutChecker exportTimeoutChecker = null, StatementExportOptions statementExportOptions = null)
        {
            if (UsesAStatementExporter(queryXml))
            {
                return CreateStatementExporter(tableResult, queryXml, databaseID, databaseMetadata, options, fileType, statementExportOptions, exportTimeoutChecker);
            }

            return new WorkbookExporter(tableResult, queryXml, MasterContext, databaseID, databaseMetadata, fileType, exportTimeoutChecker, options);
        }

        /// <summary>
        /// With the feature flag off, a trial balance goes to the plain WorkbookExporter unless it
        /// is also a customisable statement.
        /// </summary>
        bool UsesAStatementExporter(QueryXml query)
        {
            var useNewTrialBalanceExporter = MasterContext.FeatureFlagRepository.Feature_FSApp && query.IsTrialBalance();
            return query.IsCustomisableStatement() || useNewTrialBalanceExporter;
        }

        IExporter CreateStatementExporter(TableResult tableResult, QueryXml queryXml, int databaseID, DatabaseMetadata databaseMetadata, WorkbookExporterOptions options, WorkbookExportFileType fileType, StatementExportOptions statementExportOptions, ExportTimeoutChecker exportTimeoutChecker = null)
        {
            // The timeout checker is stored as the request's CancellationToken and may be null.
            // RowCollapseOptions is null when no statement export options are given.
            var request = new WorkbookExportRequest
            {
                CancellationToken = exportTimeoutChecker,
                FileType = fileType,
                Options = options,
                Query = queryXml,
                Result = tableResult,
                QueryInformationGenerator = new FinanceQueryInformationGenerator(queryXml, databaseMetadata, databaseID, this.MasterContext),
                UserDisplayName = MasterContext.User.Name,
                DatePrinted = MasterContext.DateTimeNowForCurrentUser(),
                RowCollapseOptions = statementExportOptions?.RowCollapseOptions
            };

            // Statement details are loaded before the exporter is chosen, including for a trial
            // balance, whose exporter does not use them.
            var statementDetails = GetStatementDetailsForQueryAndDatabase(queryXml, databaseID);

            return CreateStatementExporter(queryXml, request, statementDetails, statementExportOptions);
        }

        /// <summary>
        /// Checks run in order: profit and loss, then trial balance, then balance sheet or cash
        /// flow. A statement of any other type throws ArgumentException, and CreateExporter passes
        /// that exception on to its caller.
        /// </summary>
        public static IExporter CreateStatementExporter(QueryXml queryXml, WorkbookExportRequest exportRequest, IEnumerable<StatementDetail> statementDetails, StatementExportOptions statementExportOptions)
        {
            if (queryXml.IsProfitAndLoss())
            {
                return new WorkbookExporter_PAndL(exportRequest, statementExportOptions, statementDetails);
            }
            if (queryXml.IsTrialBalance())
            {
                return new WorkbookExporter_TrialBalance(exportRequest, statementExportOptions);
            }
            if (queryXml.IsBalanceSheet() || queryXml.IsCashFlow())
            {
                return new WorkBookExporter_FinanceShared(exportRequest, statementExportOptions, statementDetails);
            }
            throw new ArgumentException("Unsupported statement type");
        }

        /// <summary>
        /// The null-conditional reads pass null mode and statement values on when the query has no
        /// View, instead of failing here. ToArray reads the handler's results into an array before
        /// they are returned.
        /// </summary>
        IEnumerable<StatementDetail> GetStatementDetailsForQueryAndDatabase(QueryXml query, int databaseID)
        {
            var mode = query.View?.Mode;
            var financialStatement = query.View?.FinancialStatement;
            var statementType = FinancialStatements.GetStatementTypeFromFinanceMode(mode);

            return new GetStatementDetailsForQueryHandlerFactory(this.StatementsService)
                .GetHandler()
                .Handle(new GetStatementDetailsForQueryQuery
                {
                    DatabaseID = databaseID,
                    QueryFinancialStatement = financialStatement,
                    StatementType = statementType,
                })
                .ToArray();
        }
    }
}
