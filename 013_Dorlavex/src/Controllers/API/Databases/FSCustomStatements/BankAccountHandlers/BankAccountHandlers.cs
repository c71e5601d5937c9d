/*
 * Reads and writes the cash-flow bank account codes for a financial statement, stored as a single
 * semicolon-separated database setting. The query handler reads the raw value through
 * ISettingContext and splits it into a list. The command handler writes the raw string through
 * IDatabaseSettingsContext. Both build the setting key from the shared base class, so they use the
 * same key.
 */
using System.Collections.Generic;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Shared.CQS;
using System.Linq;

namespace Dorlavex.Controllers.API.Databases.FSCustomStatements.BankAccountHandlers
{
    public abstract class BankAccountHandlerBase
    {
        /// <summary>
        /// The key embeds the statement value, so statement value 7 gives "CashFlowBankAccounts_7".
        /// Changing this format would leave values already stored under the old key unread.
        /// </summary>
        protected string BankAccountSettingName(StatementId statementID)
        {
            return $"CashFlowBankAccounts_{statementID.Value}";
        }
    }

    public class GetCashFlowBankAccountsForStatementQuery : IQuery<GetCashFlowBankAccountsForStatementResponse>
    {
        internal int DatabaseID { get; set; }
        internal StatementId StatementID { get; set; }
    }

    public class GetCashFlowBankAccountsForStatementResponse
    {
        public List<string> BankAccounts { get; set; }
    }

    internal class GetCashFlowBankAccountsForStatement : BankAccountHandlerBase, IQueryHandler<GetCashFlowBankAccountsForStatementQuery, GetCashFlowBankAccountsForStatementResponse>
    {
        internal GetCashFlowBankAccountsForStatement(ISettingContext settingContext)
        {
            SettingContext = settingContext;
        }

        private ISettingContext SettingContext { get; }

        public GetCashFlowBankAccountsForStatementResponse Handle(GetCashFlowBankAccountsForStatementQuery query)
        {
            var result = SettingContext.GetDatabaseValue(BankAccountSettingName(query.StatementID), query.DatabaseID);
            var bankAccount = new List<string>();

            // A null or empty setting yields an empty list rather than null, so callers can always
            // iterate BankAccounts.
            if (!string.IsNullOrEmpty(result))
            {
                // Split keeps empty entries and does not trim, so "A;;B" gives three items, the
                // middle one empty.
                bankAccount = result.Split(';').ToList();
            }

            return new GetCashFlowBankAccountsForStatementResponse
            {
                BankAccounts = bankAccount
            };
        }
    }

    internal class UpdateCashFlowBankAccountsForStatementCommand
    {
        internal string AccountCodes { get; set; }
        internal int DatabaseID { get; set; }
        internal StatementId StatementID { get; set; }
    }

    internal class UpdateCashFlowBankAccountsForStatement : BankAccountHandlerBase, ICommandHandler<UpdateCashFlowBankAccountsForStatementCommand>
    {
        internal UpdateCashFlowBankAccountsForStatement(IDatabaseSettingsContext databaseSettings)
        {
            DatabaseSettings = databaseSettings;
        }

        private IDatabaseSettingsContext DatabaseSettings { get; }

        public void Handle(UpdateCashFlowBankAccountsForStatementCommand command)
        {
            // AccountCodes is stored exactly as given. To read back as separate accounts it must
            // already be joined with semicolons.
            DatabaseSettings.SetDatabaseValue(BankAccountSettingName(command.StatementID), command.AccountCodes, command.DatabaseID);
        }
    }
}
