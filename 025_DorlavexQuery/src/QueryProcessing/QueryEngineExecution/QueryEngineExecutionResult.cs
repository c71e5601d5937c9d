/*
 * Holds the output of one query engine execution: result text, a formatting list, a row count,
 * four SQL strings and an optional custom query model.
 */
using Dorlavex.QueryModels;
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.QueryEngineExecution
{
    internal class QueryEngineExecutionResult
    {
        internal string ResultText { get; set; }
        internal List<string> Formatting { get; set; }
        internal int RowCount { get; set; }
        internal string MainSQL { get; set; }
        internal string TotalSQL { get; set; }
        internal string ParetoSQL { get; set; }
        internal string CleanSQL { get; set; }
        internal QueryXml CustomXML { get; set; }
    }
}
