/*
 * Common shape of a generated query: its SQL, the source query, an ID, an optional level and
 * formatting.
 */
using Dorlavex.QueryModels;
using System;
using System.Collections.Generic;

namespace Dorlavex.Query.InternalResult
{
    public class DatabaseQuery
    {
        public List<string> Formatting { get; set; }
        public Guid ID { get; set; }
        public int? Level { get; set; }
        public string SQL { get; set; }
        public QueryXml QueryXml { get; set; }
    }
}
