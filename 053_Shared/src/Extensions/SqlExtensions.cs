using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using Shared.Sql;
using Shared.Sql.Connection;

namespace Shared.Extensions
{
    /// <summary>
    /// SQL helpers: identifier and literal quoting, nullable parameters, and commands run straight
    /// on a <see cref="SqlConnection"/> (opened when closed, left open afterwards). A failing
    /// command throws <see cref="SqlExecutionException"/> (or <see cref="SqlTimeoutException"/>).
    /// </summary>
    public static class SqlExtensions
    {
        /// <summary>The schema that holds the synced item tables.</summary>
        public const string TRANSFERRED_ITEMS_SCHEMA = "sync";

        /// <summary>The identity column that numbers the rows of an item table.</summary>
        public const string SYNC_ROW_NUMBER_COLUMN_NAME = "SyncRowNumber";

        /// <summary>The column holding the index of the part file a row was loaded from (Dorlavex.Constants.Sync.Constants.SYNC_ITEM_PART_INDEX_COLUMN_NAME).</summary>
        public const string PART_FILE_COLUMN_NAME = "DorlavexSyncPartFileIndex";

        #region Quoting

        /// <summary>
        /// Brackets an identifier for SQL Server, doubling any ] inside it: a]b becomes [a]]b].
        /// </summary>
        public static string QuoteIdentifier(this string identifier) => WrappedSqlConnection.QuoteName(identifier);

        /// <summary>
        /// Doubles single quotes so the text can sit inside a T-SQL string literal.
        /// </summary>
        public static string DoubleSingleQuotes(this string text) => text?.Replace("'", "''");

        /// <summary>
        /// Strips the single quotes that spreadsheet sheet names carry ('Sheet 1'$ becomes Sheet 1$).
        /// </summary>
        public static string RemoveSingleQuotesFromTableName(this string tableName) => tableName?.Replace("'", string.Empty);

        #endregion

        #region Parameters

        /// <summary>
        /// Sends a null value as SQL NULL (DBNull) rather than leaving the parameter out.
        /// </summary>
        public static SqlParameter ToNullable(this SqlParameter parameter)
        {
            parameter.IsNullable = true;
            if (parameter.Value == null)
                parameter.Value = DBNull.Value;
            return parameter;
        }

        public static SqlParameter AsNullableSqlParameter(this DateTime? value, string parameterName)
        {
            return new SqlParameter(parameterName, SqlDbType.DateTime) { IsNullable = true, Value = (object)value ?? DBNull.Value };
        }

        #endregion

        #region Commands on a SqlConnection

        private static T Execute<T>(SqlConnection connection, string sql, TimeSpan? timeout, DbParameter[] parameters, Func<SqlCommand, T> execute)
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();

            using var command = new SqlCommand(sql, connection);
            if (timeout.HasValue)
                command.CommandTimeout = WrappedSqlConnection.ToCommandTimeout(timeout.Value);
            if (parameters != null)
                command.Parameters.AddRange(parameters.Where(p => p != null).ToArray());
            try
            {
                return execute(command);
            }
            catch (SqlException sqlException)
            {
                throw SqlExecutionException.From(sql, sqlException);
            }
            finally
            {
                command.Parameters.Clear();
            }
        }

        public static int Run(this SqlConnection connection, string sql, params DbParameter[] parameters)
            => Execute(connection, sql, null, parameters, c => c.ExecuteNonQuery());

        public static int Run(this SqlConnection connection, string sql, int timeoutSeconds, params DbParameter[] parameters)
            => Execute(connection, sql, TimeSpan.FromSeconds(timeoutSeconds), parameters, c => c.ExecuteNonQuery());

        public static int Run(this SqlConnection connection, string sql, TimeSpan timeout, params DbParameter[] parameters)
            => Execute(connection, sql, timeout, parameters, c => c.ExecuteNonQuery());

        /// <summary>
        /// Runs each GO-separated batch of the script, with the same parameters.
        /// </summary>
        public static void Script(this SqlConnection connection, string sql, params DbParameter[] parameters)
            => RunScript(connection, sql, null, parameters);

        public static void Script(this SqlConnection connection, string sql, int timeoutSeconds, params DbParameter[] parameters)
            => RunScript(connection, sql, TimeSpan.FromSeconds(timeoutSeconds), parameters);

        private static void RunScript(SqlConnection connection, string sql, TimeSpan? timeout, DbParameter[] parameters)
        {
            foreach (var batch in WrappedSqlConnection.SplitBatches(sql))
                Execute(connection, batch, timeout, parameters, c => c.ExecuteNonQuery());
        }

        public static void NonQueryScript(this SqlConnection connection, string sql) => RunScript(connection, sql, null, null);

        /// <summary>
        /// True when the command changed at least one row.
        /// </summary>
        public static bool NonQueryBool(this SqlConnection connection, string sql, params DbParameter[] parameters) => Run(connection, sql, parameters) > 0;

        public static DataTable DataTable(this SqlConnection connection, string sql, params DbParameter[] parameters)
            => DataTable(connection, sql, null, parameters);

        public static DataTable DataTable(this SqlConnection connection, string sql, TimeSpan? timeout, params DbParameter[] parameters)
        {
            return Execute(connection, sql, timeout, parameters, c =>
            {
                var table = new DataTable();
                using (var adapter = new SqlDataAdapter(c))
                    adapter.Fill(table);
                return table;
            });
        }

        private static object Scalar(SqlConnection connection, string sql, DbParameter[] parameters)
            => Execute(connection, sql, null, parameters, c => c.ExecuteScalar());

        public static bool Boolean(this SqlConnection connection, string sql, params DbParameter[] parameters)
        {
            var value = Scalar(connection, sql, parameters);
            return value != null && !(value is DBNull) && Convert.ToBoolean(value);
        }

        public static string String(this SqlConnection connection, string sql, params DbParameter[] parameters)
        {
            var value = Scalar(connection, sql, parameters);
            return value == null || value is DBNull ? null : Convert.ToString(value);
        }

        public static int IntegerReturnZero(this SqlConnection connection, string sql, params DbParameter[] parameters)
        {
            var value = Scalar(connection, sql, parameters);
            return value == null || value is DBNull ? 0 : Convert.ToInt32(value);
        }

        /// <summary>
        /// The first column of every row.
        /// </summary>
        public static List<T> List<T>(this SqlConnection connection, string sql, params DbParameter[] parameters)
        {
            return Execute(connection, sql, null, parameters, c =>
            {
                var list = new List<T>();
                using (var reader = c.ExecuteReader())
                {
                    while (reader.Read())
                        list.Add(WrappedSqlConnection.ConvertValue<T>(reader.GetValue(0)));
                }
                return list;
            });
        }

        public static List<int> IntList(this SqlConnection connection, string sql, params DbParameter[] parameters) => List<int>(connection, sql, parameters);

        public static bool DatabaseExists(this SqlConnection connection, string databaseName)
        {
            return IntegerReturnZero(connection, "select count(*) from sys.databases where [name] = @name", new SqlParameter("@name", databaseName ?? string.Empty)) > 0;
        }

        public static bool IsSelectable(this SqlConnection connection, string schema, string objectName)
        {
            try
            {
                Scalar(connection, $"select top 0 1 from {schema.QuoteIdentifier()}.{objectName.QuoteIdentifier()}", null);
                return true;
            }
            catch (SqlExecutionException)
            {
                return false;
            }
        }

        public static void DropTable(this SqlConnection connection, string tableName, string schema = "dbo")
            => Run(connection, $"drop table if exists {(schema ?? "dbo").QuoteIdentifier()}.{tableName.QuoteIdentifier()}");

        public static void DropView(this SqlConnection connection, string viewName, string schema = "dbo")
            => Run(connection, $"drop view if exists {(schema ?? "dbo").QuoteIdentifier()}.{viewName.QuoteIdentifier()}");

        /// <summary>
        /// Creates the table from (name, SQL type and constraints) pairs; names are quoted, types are used as given.
        /// </summary>
        public static void CreateTable(this SqlConnection connection, string tableName, IEnumerable<(string, string)> columns, string schema = "dbo")
            => Run(connection, CreateTableSql(tableName, columns, schema));

        /// <summary>
        /// Adds the (name, SQL type) columns to an existing table in one ALTER TABLE.
        /// </summary>
        public static void AddColumnsToTable(this SqlConnection connection, string tableName, IEnumerable<(string, string)> columns, string schema = "dbo")
        {
            var definitions = columns.Select(c => $"{c.Item1.QuoteIdentifier()} {c.Item2}").ToList();
            if (definitions.Count == 0) return;
            Run(connection, $"alter table {(schema ?? "dbo").QuoteIdentifier()}.{tableName.QuoteIdentifier()} add {string.Join(", ", definitions)}");
        }

        internal static string CreateTableSql(string tableName, IEnumerable<(string, string)> columns, string schema)
        {
            var definitions = columns.Select(c => $"{c.Item1.QuoteIdentifier()} {c.Item2}");
            return $"create table {(schema ?? "dbo").QuoteIdentifier()}.{tableName.QuoteIdentifier()} ({string.Join(", ", definitions)})";
        }

        #endregion
    }
}
