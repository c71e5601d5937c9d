/*
 * Sums each measure column over the result rows that match the group's level values and whose
 * Account column equals the entity's account code, giving zero for measures absent from the table.
 */
using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.Finance;
using static Dorlavex.Query.Finance.QueryProcessing.Utilities;

namespace Dorlavex.Query.Finance.Statement.ExpressionKeywords
{
    internal static class Account
    {
        internal const string KEYWORD = "acc";

        internal static IDictionary<string, double> Evaluate(AccountEntityData data, IList<LevelValue> groupLevelValues, IEnumerable<Column> measureColumns)
        {
            // Get a list of level names including column names
            return ExpressionKeywords.Utilities.Evaluate((data.Levels, data.ResultDataTable), groupLevelValues,
                new LevelValue("Account", data.AccountCode), measureColumns);
        }
    }
}
