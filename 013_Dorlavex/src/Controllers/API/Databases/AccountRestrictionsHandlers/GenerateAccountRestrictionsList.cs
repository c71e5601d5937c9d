/*
 * Builds one AccountRestrictions entry per row of the results table. Column 0 of each row becomes
 * the account code, and the other columns become the properties dictionary through
 * CreateAccountPropertiesDictionary. Each entry is flagged as restricted when its code appears in
 * the set read from the RestrictedAccounts XML by DeserialiseAccountRestrictionSetting.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Databases.AccountRestrictionsHandlers
{
    public class GenerateAccountRestrictionsList : IQueryHandler<GenerateAccountRestrictionsListQuery, IEnumerable<AccountRestrictions>>
    {
        public IEnumerable<AccountRestrictions> Handle(GenerateAccountRestrictionsListQuery query)
        {
            List<AccountRestrictions> accountRestrictionsList = new List<AccountRestrictions>();

            // The set is built once before the loop, so each row costs only a hash lookup instead
            // of a fresh XML parse.
            var accountsToBeRestricted = GetAccountsToBeRestricted(query);

            for (int i = 0; i < query.ResultsTable.Rows.Count; i++)
            {
                // Column 0 holds the account code. A database null becomes an empty string through
                // DBNull.ToString.
                var accountCode = query.ResultsTable.Rows[i][0].ToString();

                var accountPropertiesDictionary = new CreateAccountPropertiesDictionary().Handle(
                    new CreateAccountPropertiesDictionaryQuery()
                    {
                        CurrentRow = i,
                        ResultsTable = query.ResultsTable
                    }
                );

                accountRestrictionsList.Add(new AccountRestrictions()
                {
                    AccountCode = accountCode,
                    AccountProperties = accountPropertiesDictionary,
                    Restricted = accountsToBeRestricted.Contains(accountCode)
                });
            }
            return accountRestrictionsList;
        }

        private ISet<string> GetAccountsToBeRestricted(GenerateAccountRestrictionsListQuery query)
        {
            var deserialiseQuery = new DeserialiseAccountRestrictionSettingQuery()
            {
                RestrictedAccounts = query.RestrictedAccounts,
            };
            var accountRestricionSetting = new DeserialiseAccountRestrictionSetting().Handle(deserialiseQuery);
            // A null setting or a null code list gives an empty set, which leaves every row
            // unrestricted. Duplicate codes in the XML collapse into one set entry.
            if (accountRestricionSetting == null || accountRestricionSetting.AccountCodes == null)
            {
                return new HashSet<string>();
            }
            return new HashSet<string>(accountRestricionSetting.AccountCodes);
        }
    }

    public class GenerateAccountRestrictionsListQuery : IQuery<IEnumerable<AccountRestrictions>>
    {
        public string RestrictedAccounts { get; set; }
        public DataTable ResultsTable { get; set; }
    }
}
