using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Dorlavex.Query.Finance.QueryProcessing.Utilities;

namespace Dorlavex.Query.Finance.Statement.ExpressionKeywords
{
    internal static class Utilities
    {
        internal static IDictionary<string, double> Evaluate((IEnumerable<string> levels, DataTable result) source, IList<LevelValue> groupLevelValues, LevelValue lookup, IEnumerable<Column> measureColumns)
        {
            // Get a list of level names including column names
            var levels = GetLevelWithColumnNames(source.levels.ToArray());
            var columns = GetColumnNames(levels, groupLevelValues.Select(t => t.Level));

            // The column name of the level in the results table i.e. the actual datapoint column name, or the column name of an additional query
            var lookupLevelColumnName = levels.Single(levelColumnName => levelColumnName.Level == lookup.Level).ColumnName;

            // Function to get row keys based on the column names
            var groupKeySelector = MakeRowKeySelector(columns);
            // This is lazy and re-runs for every measure column. A row must match every group
            // level value and the lookup value, all compared as strings.
            var rows = source.result.AsEnumerable()
                .Where(r => groupKeySelector(r) == new RowKey(groupLevelValues.Select(t => t.Value)))
                .Where(r => r[lookupLevelColumnName].ToString() == lookup.Value);

            // Null cells count as 0. A measure missing from the table gives 0 instead of throwing.
            return measureColumns.ToDictionary(n => n.ColumnName, 
                n => source.result.Columns.Contains(n.ColumnName)
                    ? rows.Sum(r => r.Field<double?>(n.ColumnName) ?? 0)
                    : 0);
        }
    }
}
