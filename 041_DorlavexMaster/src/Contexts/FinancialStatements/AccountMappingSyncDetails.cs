/*
 * Builds the fixed names under which custom account mappings live in sync: one source per database
 * and one item per financial statement. The typed-ID overloads unwrap Value and defer to the int
 * versions, so both forms give the same string.
 */
using Dorlavex.InternalAnalytics.Logs;
using Dorlavex.Identity;
using Dorlavex.Sync;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.CQS;
using Shared.Validation;
using Dorlavex.Master.Contexts.Item;

namespace Dorlavex.Master.Contexts.FinancialStatements
{
    public static class AccountMappingSyncDetails
    {
        public static string GetAccountMappingSyncSourceItemName(int statementID)
        {
            // Example: statement ID 7 gives FINANCIAL_STATEMENT_7.
            return $"FINANCIAL_STATEMENT_{statementID}";
        }
        public static string GetAccountMappingSyncSourceItemName(StatementId statementID)
        {
            return GetAccountMappingSyncSourceItemName(statementID.Value);
        }
        public static string GetAccountMappingSyncSourceName(int databaseID)
        {
            return $"Dorlavex_FS_CustomAccountMappingSource_{databaseID}";
        }
        public static string GetAccountMappingSyncSourceName(DatabaseId databaseID)
        {
            return GetAccountMappingSyncSourceName(databaseID.Value);
        }

    }
}
