/*
 * Gives each column's period length in days, counting both the start day and the end day, keyed by
 * column name.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Query.Finance.Statement;
using ResultTables = Dorlavex.Query.Finance.Statement.ResultTables;

namespace Dorlavex.Query.Finance.Statement.ExpressionKeywords
{
    internal static class DaysInPeriod
    {
        internal const string KEYWORD = "DaysInPeriod";

        internal static IDictionary<string, double> Evaluate(IEnumerable<IColumn> columns)
        {
            // ToDictionary throws if two columns share a name.
            return columns.ToDictionary(c => c.ColumnName, Evaluate);
        }

        internal static double Evaluate(IColumn column)
        {
            var dateStart = column.AssociatedCustomColumn.DataPointBase.MomentStart.ToDateTime();
            var dateEnd = column.AssociatedCustomColumn.DataPointBase.MomentEnd.ToDateTime();
            // The +1 makes the range inclusive: a start and end on the same day give 1, and a
            // 30-day difference gives 31.
            var days = (dateEnd - dateStart).TotalDays + 1;

            return days;
        }
    }
}
