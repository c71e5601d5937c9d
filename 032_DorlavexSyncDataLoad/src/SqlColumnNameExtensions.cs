using System.Collections.Generic;
using System.Linq;
using Dorlavex.ETL;
using Shared.Sql;

namespace Dorlavex.Sync.DataLoad
{
    /// <summary>
    /// Column names as the SQL the load steps build needs them.
    /// </summary>
    public static class SqlColumnNameExtensions
    {
        public static IEnumerable<string> AsValues(this IEnumerable<SqlColumnName> columnNames)
        {
            return columnNames.Select(c => c.Value);
        }

        /// <summary>
        /// The name as a quoted SQL identifier, e.g. [Order Id].
        /// </summary>
        public static Identifier ToIdentifier(this SqlColumnName columnName)
        {
            return Identifier.Create(columnName.Value);
        }
    }
}
