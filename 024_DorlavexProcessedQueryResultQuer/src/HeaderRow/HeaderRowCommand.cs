/*
 * Holds what header row handlers read and fill: the columns and data rows to total, a first-column
 * label, a summary-view flag, and the HeaderRows list they append to.
 */
using System.Collections.Generic;
using System.Data;
using static Dorlavex.Models.TableResult;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.HeaderRow
{
    public class HeaderRowCommand
    {
        public List<Column> Columns { get; set; }
        public List<Row> HeaderRows { get; set; }
        public bool IsSummaryView { get; set; }
        public string HeaderLabel { get; set; }
        public IEnumerable<DataRow> DataRows { get; set; }
    }
}
