using Dorlavex.Exports.Workbooks;
using Dorlavex.Exports.Workbooks.FinancialStatements;
using Dorlavex.QueryModels;

namespace Dorlavex.Controllers.API.Databases.Query
{
    /// <summary>
    /// Body of POST api/databases/{databaseID}/query/export/statement: the statement's query, the file
    /// type to produce and the workbook and statement options to produce it with.
    /// </summary>
    public class StatementExportRequest
    {
        public QueryXml Query { get; set; }
        public WorkbookExportFileType ExportFileType { get; set; }
        public WorkbookExporterOptions ExportOptions { get; set; } = new WorkbookExporterOptions();
        public StatementExportOptions StatementExportOptions { get; set; }
    }
}
