/*
 * Turns a query's TableResult into a Spire.Doc document with a single section. The optional title
 * lines come first, then either a table or a no-results message, then the favourite's notes and a
 * timestamp when requested. The header row of column titles is written here. The table is then
 * handed to DocumentTableValueWriter, with the same timeout checker, to add the value rows.
 * Nothing is cached between reads of Result.
 */
using Dorlavex.Models.ProcessedQueryResult;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.QueryModels;
using Spire.Doc;
using Spire.Doc.Fields;
using System;
using System.Data.SqlClient;
using System.Linq;

namespace Dorlavex.Models.QueryExporters
{
    /// <summary>
    /// Builds a word-processor document of a query result: a heading with the favourite's name and
    /// the database (with the header and footer), the result table with its column titles, and the
    /// favourite's notes (with notes). The HTML export and printing render it.
    /// </summary>
    public class DocumentExporter
    {
        private const string SpireLicenceKey = "<SPIRE_LICENSE_KEY>";

        public DocumentExporter(QueryXml queryXml, TableResult tableResult, Dorlavex.Models.Master.Database database, ExportTimeoutChecker exportTimeoutChecker = null, SqlConnectionStringBuilder databaseConnectionString = null, bool includeHeaderAndFooter = true, bool includeNotes = true)
        {
            QueryXml = queryXml;
            TableResult = tableResult;
            Database = database;
            ExportTimeoutChecker = exportTimeoutChecker;
            DatabaseConnectionString = databaseConnectionString;
            IncludeHeaderAndFooter = includeHeaderAndFooter;
            IncludeNotes = includeNotes;
        }

        /// <summary>
        /// Each read builds a new document.
        /// </summary>
        public Document Result
        {
            get
            {
                SpireLicence();

                var document = new Document();
                var section = document.AddSection();

                if (IncludeHeaderAndFooter)
                {
                    // The title falls back from the favourite's name to the database's display
                    // name, then its plain name. When there is no favourite, the database becomes
                    // the title and the second line is skipped, so it is not printed twice.
                    AddText(section, QueryXml.Fave?.Name ?? Database?.DisplayName ?? Database?.Name, bold: true);
                    if (!string.IsNullOrEmpty(QueryXml.Fave?.Name))
                    {
                        AddText(section, Database?.DisplayName ?? Database?.Name, bold: false);
                    }
                }

                // Besides hidden columns, columns merged into another (MergedWith set) are left
                // out, so the table has one header cell per remaining column.
                var visibleColumns = TableResult.Columns.Where(column => !column.IsHidden && column.MergedWith == null).ToList();
                // A result with no visible column or no row gets the localised message instead of
                // an empty table.
                if (visibleColumns.Count == 0 || TableResult.Rows.Count == 0)
                {
                    AddText(section, Language.NoResults, bold: false);
                }
                else
                {
                    var table = section.AddTable(true);
                    var headingRow = table.AddRow(visibleColumns.Count);
                    for (var i = 0; i < visibleColumns.Count; i++)
                    {
                        // A null title becomes an empty string, so the cell still gets a
                        // paragraph.
                        var heading = headingRow.Cells[i].AddParagraph().AppendText(visibleColumns[i].Title ?? string.Empty);
                        heading.CharacterFormat.Bold = true;
                    }

                    new DocumentTableValueWriter(TableResult, ExportTimeoutChecker).WriteResultsTo(table);
                }

                if (IncludeNotes && !string.IsNullOrWhiteSpace(QueryXml.Fave?.Notes))
                {
                    AddText(section, QueryXml.Fave.Notes, bold: false);
                }

                if (IncludeHeaderAndFooter)
                {
                    // The timestamp is the server's local time in the current culture's short date
                    // and time pattern.
                    AddText(section, DateTime.Now.ToString("g"), bold: false);
                }

                return document;
            }
        }

        private Dorlavex.Models.Master.Database Database { get; }
        private SqlConnectionStringBuilder DatabaseConnectionString { get; }
        private ExportTimeoutChecker ExportTimeoutChecker { get; }
        private bool IncludeHeaderAndFooter { get; }
        private bool IncludeNotes { get; }
        private QueryXml QueryXml { get; }
        private TableResult TableResult { get; }

        /// <summary>
        /// Sets the Spire licence key; the Spire exports call it before they build a document or
        /// workbook.
        /// </summary>
        public static void SpireLicence()
        {
            Spire.License.LicenseProvider.SetLicenseKey(SpireLicenceKey);
        }

        private static void AddText(Section section, string text, bool bold)
        {
            // Empty or null text adds no paragraph, so a missing name or note leaves no blank
            // line.
            if (string.IsNullOrEmpty(text))
                return;

            TextRange range = section.AddParagraph().AppendText(text);
            range.CharacterFormat.Bold = bold;
        }
    }
}
