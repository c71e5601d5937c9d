/*
 * Immutable query for a string result, identified by database ID, statement ID and account code,
 * all set once in the constructor.
 */
using Shared.CQS;

namespace Dorlavex.FS.Handlers
{
    public class GetStatementAccountMappingQuery : IQuery<string>
    {
        public GetStatementAccountMappingQuery(int databaseID, int statementID, string accountCode)
        {
            DatabaseID = databaseID;
            StatementID = statementID;
            AccountCode = accountCode;
        }

        public int DatabaseID { get; }
        public int StatementID { get; }
        public string AccountCode { get; }
    }
}
