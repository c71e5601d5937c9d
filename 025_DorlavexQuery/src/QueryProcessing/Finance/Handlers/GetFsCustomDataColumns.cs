/*
 * Input for a query that yields columns. It carries the original query, database ID and metadata,
 * the querying user, measure formatting, budget mappings, and a function that picks a string from
 * a budget mapping.
 */
using Dorlavex.FS.Models;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.QueryXml;
using Shared.CQS;
using Dorlavex.SharedModels;
using Dorlavex.Database.Metadata;
using System.Collections.Generic;
using System;

namespace Dorlavex.Query.QueryProcessing.Finance.Handlers
{
    public class GetFsCustomDataColumns : IQuery<IEnumerable<Column>>
    {
        public QueryXml OriginalQuery { get; set; }
        public int DatabaseID { get; set; }
        public IAppUser QueryUser { get; set; }
        public IUserMeasureFormattingProvider UserMeasureFormattingProvider { get; set; }
        public DatabaseMetadata DatabaseMetadata { get; set; }
        public IList<BudgetMapping> BudgetMappings { get; set; }
        public Func<BudgetMapping, string> VarianceStreamSelector { get; set; }
    }
}
