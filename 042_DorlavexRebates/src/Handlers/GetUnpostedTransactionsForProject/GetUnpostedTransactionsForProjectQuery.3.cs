using Dorlavex.Rebates.Models;
using Shared.CQS;

namespace Dorlavex.Rebates.Handlers.GetUnpostedTransactionsForProject
{
    public class GetUnpostedTransactionsForProjectQuery : IQuery<System.Collections.Generic.IEnumerable<UnpostedTransactionRuleSummary>>
    {
        /// <summary>
        /// A null RowFilter keeps every row. A null, empty or whitespace Search skips text
        /// matching.
        /// </summary>
        public UnpostedTransactionQueryRowFilter? RowFilter { get; set; }

        public string Search { get; set; }

        public int SetupID { get; set; }
    }
}
