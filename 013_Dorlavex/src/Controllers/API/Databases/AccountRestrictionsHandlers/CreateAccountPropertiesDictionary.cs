/*
 * Turns one row of a results table into a dictionary that maps each column name, with its prefix
 * removed by AccountMappingPrefixHelper, to that row's cell text, skipping column 0. The query
 * carries both the table and the row index, and the handler reads them without checking either.
 */
using System.Collections.Generic;
using System.Data;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Databases.AccountRestrictionsHandlers
{
    public class
        CreateAccountPropertiesDictionary : IQueryHandler<CreateAccountPropertiesDictionaryQuery, Dictionary<string, string>>
    {
        public Dictionary<string, string> Handle(CreateAccountPropertiesDictionaryQuery query)
        {
            Dictionary<string, string> accountPropertiesDictionary = new Dictionary<string, string>();
            // The loop starts at 1 so column 0 is left out, because
            // GenerateAccountRestrictionsList reads column 0 as the account code. The bound is the
            // row's item count, which matches the table's column count.
            for (int i = 1; i < query.ResultsTable.Rows[query.CurrentRow].ItemArray.Length; i++)
            {
                string accountPropertyKey =
                    AccountMappingPrefixHelper.RemoveColumnPrefix(query.ResultsTable.Columns[i].ColumnName);
                string accountPropertyValue = query.ResultsTable.Rows[query.CurrentRow][i].ToString();
                // Add throws if two columns give the same key once their prefixes are removed.
                accountPropertiesDictionary.Add(accountPropertyKey, accountPropertyValue);
            }

            return accountPropertiesDictionary;
        }
    }

    public class CreateAccountPropertiesDictionaryQuery : IQuery<Dictionary<string, string>>
    {
        public int CurrentRow { get; set; }
        public DataTable ResultsTable { get; set; }
    }
}
