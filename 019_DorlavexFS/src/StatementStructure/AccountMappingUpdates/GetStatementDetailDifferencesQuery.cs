/*
 * Holds the old and new detail lists that GetStatementDetailDifferencesHandler compares; both are
 * enumerated repeatedly, so both must be re-enumerable.
 */
using Shared.CQS;
using System.Collections.Generic;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.StatementStructure.AccountMappingUpdates
{
    public class GetStatementDetailDifferencesQuery : IQuery<GetStatementDetailDifferencesResponse>
    {
        public IEnumerable<StatementDetail> NewDetails { get; set; }
        public IEnumerable<StatementDetail> OldDetails { get; set; }
    }
}
