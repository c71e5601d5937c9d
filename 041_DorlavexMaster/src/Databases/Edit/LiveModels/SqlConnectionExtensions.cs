/*
 * Adds an int SortOrder column to a dbo table when that column is not already present, so callers
 * can then write sort positions into it.
 */
using Shared.Sql.Connection;

namespace Dorlavex.Master.Databases.Edit.LiveModels
{
    static class SqlConnectionExtensions
    {
        internal static void AddSortOrderColumnIfMissing(
            this IWrappedSqlConnection sqlConnection,
            string tableName)
        {
            if (!sqlConnection.ColumnExists(tableName, "SortOrder", "dbo"))
            {
                // Brackets the table name and doubles any closing bracket, which is how SQL Server
                // quotes an identifier; a table name cannot be a parameter. The new column has no
                // default, so existing rows hold NULL.
                var quotedTableName = "[" + tableName?.Replace("]", "]]") + "]";
                sqlConnection.ExecuteSqlCommand($"ALTER TABLE {quotedTableName} ADD [SortOrder] int");
            }
        }
    }
}
