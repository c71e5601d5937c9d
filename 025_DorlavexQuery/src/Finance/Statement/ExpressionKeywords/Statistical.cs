/*
 * Sums each measure over the result rows that match the group's level values and whose
 * statement-dimension column holds the given keyword, such as "stat" or "avg". The same summing
 * applies whichever keyword is passed.
 */
using System.Collections.Generic;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.QueryProcessing.Finance;
using static Dorlavex.Query.Finance.QueryProcessing.Utilities;

namespace Dorlavex.Query.Finance.Statement.ExpressionKeywords
{
    internal static class Statistical
    {
        internal const string SUM_KEYWORD = "stat";

        internal const string AVERAGE_KEYWORD = "avg";

        internal static IDictionary<string, double> Evaluate(StatisticalStreamData data, IList<LevelValue> groupLevelValues, IEnumerable<Column> measureColumns, string keyword)
        {
            return ExpressionKeywords.Utilities.Evaluate((data.Levels, data.ResultDataTable), groupLevelValues,
                new LevelValue(data.StatementDimension, keyword), measureColumns);
        }
    }
}
