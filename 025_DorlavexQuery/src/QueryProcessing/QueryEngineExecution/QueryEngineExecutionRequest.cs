/*
 * Carries the inputs for one query engine execution: request id, method, user date, database id,
 * username, the query model, a row limit and an optional level.
 */
using Dorlavex.QueryModels;
using System;

namespace Dorlavex.Query.QueryProcessing.QueryEngineExecution
{
    internal class QueryEngineExecutionRequest
    {
        internal Guid RequestID { get; set; }
        internal string Method { get; set; }
        internal DateTime UserDate { get; set; }
        internal int DatabaseID { get; set; }
        internal string Username { get; set; }
        internal QueryXml Query { get; set; }
        internal int RowLimit { get; set; } // This is the number of rows we will return
        /// <summary>
        /// Nullable, so a request can leave the level unset.
        /// </summary>
        internal int? Level { get; set; }

    }
}
