/*
 * Maps each level number to its result table, along with the query whose ignored columns are left
 * unflipped.
 */
using System.Collections.Generic;
using System.Data;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.Finance.Statement.SignAdjustment
{
    internal class AdjustSignsForLegacyStatementCommand
    {
        public QueryXml OriginalQuery { get; set; }
        public IDictionary<int, DataTable> LevelDataTables { get; set; }
    }
}
