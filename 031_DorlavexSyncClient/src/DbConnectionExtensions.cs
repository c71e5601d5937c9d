using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using Oracle.ManagedDataAccess.Client;

namespace Dorlavex.Sync.Client
{
    /// <summary>
    /// Connections and commands for the database types a data source can read from: SQL Server
    /// through SqlClient, Oracle through ODP.NET, everything else (MySQL, custom) through ODBC.
    /// </summary>
    internal static class DbConnectionExtensions
    {
        public static DbConnection ConnectionForDatabase(this string dbType, string connectionString)
        {
            switch (dbType)
            {
                case DatabaseTypes.SQLServer:
                    return new SqlConnection(connectionString);
                case DatabaseTypes.Oracle:
                    return new OracleConnection(connectionString);
                default:
                    return new OdbcConnection(connectionString);
            }
        }

        public static DbCommand CommandForConnection(this string sql, DbConnection connection)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            return command;
        }

        /// <summary>
        /// All rows the query returns, on a connection that is open or will be opened here.
        /// </summary>
        public static DataTable DataTable(this DbConnection connection, string sql)
        {
            EnsureOpen(connection);
            using (var command = sql.CommandForConnection(connection))
            using (var reader = command.ExecuteReader())
            {
                var table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        /// <summary>
        /// The first maxRows rows the query returns; the rest are not read.
        /// </summary>
        public static DataTable RowLimitedDataTable(this DbConnection connection, string sql, int maxRows)
        {
            EnsureOpen(connection);
            using (var command = sql.CommandForConnection(connection))
            using (var reader = command.ExecuteReader())
            {
                var table = new DataTable();
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    // A repeated name gets a number, as DataTable.Load names it.
                    var name = reader.GetName(i);
                    for (var n = 1; table.Columns.Contains(name); n++) name = reader.GetName(i) + n;
                    table.Columns.Add(name, reader.GetFieldType(i) ?? typeof(object));
                }

                var values = new object[reader.FieldCount];
                while (table.Rows.Count < maxRows && reader.Read())
                {
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
                command.Cancel();
                return table;
            }
        }

        private static void EnsureOpen(DbConnection connection)
        {
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
        }
    }
}
