/*
 * Query that yields statement details, carrying the ID of the target statement and the detail rows
 * to apply to it.
 */
using System.Collections.Generic;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.Controllers.API.StatementsControllerUtilities
{
    public class UpdateStatementDetailsQuery : IQuery<IEnumerable<StatementDetail>>
    {
        public int StatementID { get; set; }
        public IEnumerable<StatementDetail> StatementDetails { get; set; }
    }
}
