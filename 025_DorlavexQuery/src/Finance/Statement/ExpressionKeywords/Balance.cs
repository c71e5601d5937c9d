/*
 * Sums each measure over the balance-sheet result rows that match the group's level values and
 * whose statement-level column equals the function call's second parameter, using the original
 * query's dimensions as the levels.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.QueryProcessing.Finance;
using Dorlavex.FS.Calculation.Expressions;
using Dorlavex.QueryModels;
using static Dorlavex.Query.Finance.QueryProcessing.Utilities;

namespace Dorlavex.Query.Finance.Statement.ExpressionKeywords
{
    internal static class Balance
    {
        internal const string KEYWORD = "bal";

        /// <summary>
        /// ElementAt(1) throws when the call has fewer than two parameters, and measures missing
        /// from the table give 0.
        /// </summary>
        internal static IDictionary<string, double> Evaluate(QueryXml originalQueryXml, string statementLevel, BalanceSheetEntityData data, IList<LevelValue> groupLevelValues, FunctionCallStatement functionCall, IEnumerable<Column> measureColumns)
        {
            // Get the dimension lookup key for this statement
            var statementDimension = QueryXmlUtils.GetDimensions(originalQueryXml);

            // Get a list of level names including column names
            return ExpressionKeywords.Utilities.Evaluate((statementDimension, data.ResultDataTable), groupLevelValues,
                new LevelValue(statementLevel, functionCall.Parameters.ElementAt(1)), measureColumns);
        }
    }
}
