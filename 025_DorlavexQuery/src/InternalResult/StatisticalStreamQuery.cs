/*
 * Non-query-engine query that carries level names and the statement dimension name.
 */
using System.Collections.Generic;

namespace Dorlavex.Query.InternalResult
{
    public class StatisticalStreamQuery : NonQueryEngineQuery
    {
        public List<string> Levels { get; set; }

        public string StatementDimension { get; set; }
    }
}
