/*
 * Input for loading a statement's details; the constructor requires the statement ID, though the
 * property stays settable afterwards.
 */
using System.Collections.Generic;
using Shared.CQS;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Handlers.GetDetailsByStatementID
{
    public class GetDetailsByStatementIDQuery : IQuery<IEnumerable<Models.StatementDetail>>
    {
        public GetDetailsByStatementIDQuery(int statementID)
        {
            StatementID = statementID;
        }

        public int StatementID { get; set; }
    }
}
