using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dorlavex.Exports;
using Dorlavex.Models.ProcessedQueryResult;
using Shared.Extensions;

namespace Dorlavex.Models.QueryExporters
{
    /// <summary>
    /// Writes a table result as UTF-8 CSV: a header row of the visible column titles, then one line
    /// per row, child rows after their parent. A formatted value is written where the row has one.
    /// </summary>
    public class CsvExporter
    {
        // Lines end in CRLF on every platform, as CSV readers expect.
        private const string LINE_END = "\r\n";

        public CsvExporter(TableResult tableResult, ExportTimeoutChecker exportTimeoutChecker)
        {
            TableResult = tableResult;
            ExportTimeoutChecker = exportTimeoutChecker;
        }

        private TableResult TableResult { get; }
        private ExportTimeoutChecker ExportTimeoutChecker { get; }

        public byte[] Result
        {
            get
            {
                var columns = TableResult.Columns.Where(column => !column.IsHidden).ToList();
                var csv = new StringBuilder();
                csv.Append(string.Join(",", columns.Select(column => column.Title.CleanField()))).Append(LINE_END);
                WriteRows(csv, columns, TableResult.Rows);

                var encoding = new UTF8Encoding(true);
                return encoding.GetPreamble().Concat(encoding.GetBytes(csv.ToString())).ToArray();
            }
        }

        private void WriteRows(StringBuilder csv, List<TableResult.Column> columns, IEnumerable<TableResult.Row> rows)
        {
            foreach (var row in rows)
            {
                new ExportRowChecker(ExportTimeoutChecker).ShouldCheckForTimeout(row);

                csv.Append(string.Join(",", columns.Select(column => GetValue(row, column.ID).CleanField()))).Append(LINE_END);
                WriteRows(csv, columns, row.Rows);
            }
        }

        private static string GetValue(TableResult.Row row, string columnID)
        {
            if (row.FormattedValues.TryGetValue(columnID, out var formattedValue))
            {
                return formattedValue;
            }

            return row.Values.TryGetValue(columnID, out var value) ? value : null;
        }
    }
}
