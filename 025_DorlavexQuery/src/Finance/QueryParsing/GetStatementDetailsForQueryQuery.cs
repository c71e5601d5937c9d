/*
 * Input for GetStatementDetailsForQueryHandler: a nonzero statement ID or a name selects the
 * statement, otherwise StatementType does.
 */
using System.Collections.Generic;

using Dorlavex.FS.Models;
using Dorlavex.QueryModels;

using Shared.CQS;

namespace Dorlavex.Query.Finance.QueryParsing
{
    public class GetStatementDetailsForQueryQuery : IQuery<IEnumerable<StatementDetail>>
    {
        public int DatabaseID { get; set; }
        public FinancialStatement QueryFinancialStatement { get; set; }
        public string StatementType { get; set; }
    }
}
