/*
 * Holds the result of one expression calculation: the function name, the returned table and the
 * database ID. Each subclass adds the key fields of one keyword kind. The Levels lists start
 * empty, so callers can add to them without first checking for null.
 */
using System.Collections.Generic;
using System.Data;
using Dorlavex.Query.Finance.Utilities;

namespace Dorlavex.Query.QueryProcessing.Finance
{
    internal class ExpressionCalculationData
    {
        internal string FunctionName { get; set; }
        internal DataTable ResultDataTable { get; set; }
        internal int DatabaseID { get; set; }
    }

    internal class StatisticalStreamData : ExpressionCalculationData
    {
        internal string StatementDimension { get; set; }
        internal IList<string> Levels { get; set; } = new List<string>();
    }
    
    internal class BalanceSheetEntityData : ExpressionCalculationData
    {
        internal string StatementName { get; set; }
        internal BalanceSheetEntityType EntityType { get; set; }
    }
    
    internal class AccountEntityData : ExpressionCalculationData
    {
        internal string AccountCode { get; set; }
        internal IList<string> Levels { get; set; } = new List<string>();
    }
}
