/*
 * Everything the custom total header needs: the columns, the header rows to insert into, the data
 * rows, an optional precomputed total row, the label and mode flags.
 */
using System.Collections.Generic;
using System.Data;
using static Dorlavex.Models.TableResult;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal
{
    public class CustomTotalHeaderCommand
    {
        public List<Column> Columns { get; set; }
        public List<Row> HeaderRows { get; set; }
        public bool IsSummaryView { get; set; }
        public string HeaderLabel { get; set; }
        public Row CalculatedTotalRow { get; set; }
        public IEnumerable<DataRow> DataRows { get; set; }
        public bool AddPrefix { get; set; }
        public bool IsLimitRow { get; set; }
    }
}
