/*
 * Renders a query result as one HTML string. It builds the Word document through DocumentExporter
 * and saves it as HTML with the images embedded. Each read of Result rebuilds the whole document
 * and updates ResultSizeInBytes.
 */
using Dorlavex.Models.Master;
using Dorlavex.QueryModels;
using System.Data.SqlClient;
using System.IO;
using Spire.Doc;

namespace Dorlavex.Models.QueryExporters
{
    public class HtmlExporter
    {
        private Dorlavex.Models.Master.Database Database { get; }

        public string Result
        {
            get
            {
                // Built anew on every get, so repeated reads repeat the whole export.
                Document document = new DocumentExporter(this.QueryXml, this.TableResult, this.Database, ExportTimeoutChecker, DatabaseConnectionString, this.IncludeHeaderAndFooter, this.IncludeNotes).Result;

                // Embedded images keep the returned string self-contained, with no separate image
                // files to serve.
                document.HtmlExportOptions.ImageEmbedded = true;

                MemoryStream memoryStream = new MemoryStream();

                document.SaveToStream(memoryStream, FileFormat.Html);

                // The size is the HTML's length in bytes, which can differ from the returned
                // string's character count.
                ResultSizeInBytes = memoryStream.Length;

                var sr = new StreamReader(memoryStream);
                // Saving leaves the stream at its end and StreamReader reads from the current
                // position, so without this rewind the result would be empty.
                memoryStream.Seek(0, SeekOrigin.Begin);
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// Stays null until Result has been read once.
        /// </summary>
        public long? ResultSizeInBytes { get; private set; }
        private SqlConnectionStringBuilder DatabaseConnectionString { get; }
        private ExportTimeoutChecker ExportTimeoutChecker { get; }
        private bool IncludeHeaderAndFooter { get; }
        private bool IncludeNotes { get; }
        private QueryXml QueryXml { get; }
        private TableResult TableResult { get; }

        public HtmlExporter(QueryXml queryXml, TableResult queryResult, Dorlavex.Models.Master.Database database, ExportTimeoutChecker exportTimeoutChecker = null, SqlConnectionStringBuilder databaseConnectionString = null, bool includeHeaderAndFooter = true, bool includeNotes = true)
        {
            Database = database;
            DatabaseConnectionString = databaseConnectionString;
            IncludeHeaderAndFooter = includeHeaderAndFooter;
            IncludeNotes = includeNotes;
            QueryXml = queryXml;
            TableResult = queryResult;
            ExportTimeoutChecker = exportTimeoutChecker;
        }
    }
}
