/*
 * Carries the inputs for setting headers on financial-statement data columns: budget mappings, the
 * defined period and its retriever, the query, database metadata and ID, the user's current time
 * and a point-in-time flag. It holds data only.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Models;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.QueryXml;


namespace Dorlavex.Query.QueryProcessing.Finance.Handlers
{
    public class SetFsDataColumnHeadersCommand
    {
        public IEnumerable<BudgetMapping> BudgetMappings { get; set; }

        public IDefinedPeriod DefinedPeriod { get; set; }

        public QueryXml QueryXml { get; set; }

        public DatabaseMetadata DatabaseMetadata { get; set; }

        public DateTime UserNow { get; set; }

        public bool IsPointInTime { get; set; }

        public int DatabaseID { get; set; }

        public IDefinedPeriodRetriever DefinedPeriodRetriever { get; set; }
    }
}
