/*
 * Pairs a main SQL string with a list of formatting strings, both exposed as settable properties.
 */
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.QueryEngineExecution
{
    internal class QueryEngineExecutionMainSqlAndFormattingResult
    {
        internal List<string> Formatting { get; set; }
        internal string MainSQL { get; set; }
    }
}
