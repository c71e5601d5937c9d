/*
 * Runs SQL on one SQL Server connection and returns the results as tables, scalars or lists. Most
 * commands go through Run, which opens the connection if needed, attaches the current transaction,
 * parameters and timeout, wraps SQL errors and clears the parameters. The typed helpers build on
 * DataTable, ExecuteScalar or a reader. The shared state is Transaction: StartNewTransaction sets
 * it, and CommitTransaction, DisposeTransaction, Close and Dispose clear it. Commands and bulk
 * copies pick it up. Schema helpers quote identifiers with QuoteName.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Shared.Sql;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// Wraps a <see cref="SqlConnection"/>: opens it on first use, runs commands with parameters,
    /// timeouts and the transaction begun through <see cref="StartNewTransaction"/>, and owns the
    /// connection (disposing the wrapper disposes it).
    /// </summary>
    public class WrappedSqlConnection : IWrappedSqlConnection
    {
        /// <summary>
        /// Matches a line that holds only GO, with optional blanks and a trailing -- comment.
        /// Multiline makes ^ and $ apply per line. Lines such as GO 5 or select 1 GO do not match
        /// and stay inside their batch.
        /// </summary>
        private static readonly Regex s_batchSeparator = new Regex(@"^\s*GO\s*(?:--.*)?$", RegexOptions.IgnoreCase | RegexOptions.Multiline);

        /// <summary>
        /// Keeps the handler attached to InfoMessage so that the next SetInfoMessageOutputHandlers
        /// call can detach it.
        /// </summary>
        private SqlInfoMessageEventHandler _infoMessageHandler;

        public WrappedSqlConnection(SqlConnection connection)
        {
            Connection = connection ?? throw new ArgumentNullException(nameof(connection));
        }

        public WrappedSqlConnection(string connectionString)
            : this(new SqlConnection(connectionString))
        {
        }

        protected SqlConnection Connection { get; }
        /// <summary>
        /// Only StartNewTransaction sets this and only DisposeTransaction clears it. While it is
        /// set, CreateSqlCommand and CreateBulkCopy attach it.
        /// </summary>
        protected SqlTransaction Transaction { get; private set; }

        /// <summary>
        /// The isolation level of transactions begun by <see cref="StartNewTransaction"/>; derived
        /// connections also set it for the session when the connection opens.
        /// </summary>
        protected virtual IsolationLevel? SessionIsolationLevel => null;

        public string DatabaseName => Connection.Database;
        public string ConnectionString => Connection.ConnectionString;
        public ConnectionState State => Connection.State;
        public bool IsExistingTransaction => Transaction != null;

        public SqlConnection GetUnderlyingConnection() => Connection;

        #region Open / close

        /// <summary>
        /// Returns early when the connection is open, so every helper can call it freely. A Broken
        /// connection cannot be opened directly, so it is closed first. OnOpened runs after each
        /// real open, so the isolation setting is applied again after every reopen.
        /// </summary>
        public void Open()
        {
            if (Connection.State == ConnectionState.Open) return;
            if (Connection.State == ConnectionState.Broken) Connection.Close();
            Connection.Open();
            OnOpened();
        }

        public async Task OpenAsync(CancellationToken cancellationToken = default)
        {
            if (Connection.State == ConnectionState.Open) return;
            if (Connection.State == ConnectionState.Broken) Connection.Close();
            await Connection.OpenAsync(cancellationToken).ConfigureAwait(false);
            OnOpened();
        }

        /// <summary>
        /// In the base class SessionIsolationLevel is null and nothing runs. Derived connections
        /// issue SET TRANSACTION ISOLATION LEVEL once per open, and it then applies to later
        /// statements in that session.
        /// </summary>
        private void OnOpened()
        {
            if (SessionIsolationLevel is IsolationLevel level)
            {
                using var command = new SqlCommand($"SET TRANSACTION ISOLATION LEVEL {IsolationLevelSql(level)}", Connection);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Unspecified, Chaos and ReadCommitted all fall to the default arm and produce READ
        /// COMMITTED.
        /// </summary>
        private static string IsolationLevelSql(IsolationLevel level) => level switch
        {
            IsolationLevel.ReadUncommitted => "READ UNCOMMITTED",
            IsolationLevel.RepeatableRead => "REPEATABLE READ",
            IsolationLevel.Serializable => "SERIALIZABLE",
            IsolationLevel.Snapshot => "SNAPSHOT",
            _ => "READ COMMITTED",
        };

        /// <summary>
        /// The transaction is released before the connection closes, so uncommitted work is rolled
        /// back and no transaction is left behind for later commands.
        /// </summary>
        public void Close()
        {
            DisposeTransaction();
            Connection.Close();
        }

        public void ChangeDatabase(string databaseName)
        {
            Connection.ChangeDatabase(databaseName);
        }

        public void ChangeDatabaseAndOpen(string databaseName)
        {
            Open();
            Connection.ChangeDatabase(databaseName);
        }

        #endregion

        #region Transactions

        /// <summary>
        /// Only one transaction is allowed at a time; a second call throws instead of nesting. The
        /// connection is opened first because BeginTransaction needs it open.
        /// </summary>
        public void StartNewTransaction()
        {
            if (Transaction != null)
                throw new InvalidOperationException("A transaction is already in progress on this connection.");

            Open();
            Transaction = SessionIsolationLevel is IsolationLevel level
                ? Connection.BeginTransaction(level)
                : Connection.BeginTransaction();
        }

        /// <summary>
        /// Commits and releases the current transaction. <paramref name="commitResultset"/> is
        /// accepted for the callers that pass it; the transaction is committed either way.
        /// </summary>
        public void CommitTransaction(bool commitResultset = true)
        {
            if (Transaction == null)
                throw new InvalidOperationException("There is no transaction to commit.");

            // Transaction is cleared only after Commit succeeds. If Commit throws, the transaction
            // stays set until DisposeTransaction or Close releases it.
            Transaction.Commit();
            DisposeTransaction();
        }

        /// <summary>
        /// Releases the current transaction; one that was not committed is rolled back.
        /// </summary>
        public void DisposeTransaction()
        {
            Transaction?.Dispose();
            Transaction = null;
        }

        #endregion

        #region Commands

        /// <summary>
        /// SqlClient rejects a command that lacks the pending local transaction, so every command
        /// built here carries the current one. The caller owns the returned command and must
        /// dispose it.
        /// </summary>
        public SqlCommand CreateSqlCommand(string sql)
        {
            Open();
            return new SqlCommand(sql, Connection, Transaction);
        }

        /// <summary>
        /// An explicit transaction replaces the current one and must be a SqlTransaction, or the
        /// cast throws. A null timeout keeps SqlCommand's default, and null entries in parameters
        /// are skipped.
        /// </summary>
        private SqlCommand CreateCommand(string sql, TimeSpan? timeout, DbParameter[] parameters, DbTransaction transaction = null)
        {
            var command = CreateSqlCommand(sql);
            if (transaction != null)
                command.Transaction = (SqlTransaction)transaction;
            if (timeout.HasValue)
                command.CommandTimeout = ToCommandTimeout(timeout.Value);
            if (parameters != null)
            {
                foreach (var parameter in parameters.Where(p => p != null))
                    command.Parameters.Add(parameter);
            }
            return command;
        }

        /// <summary>
        /// Seconds for <see cref="SqlCommand.CommandTimeout"/>, rounded up so a short timeout never
        /// becomes 0 (which means "wait forever").
        /// </summary>
        internal static int ToCommandTimeout(TimeSpan timeout)
        {
            // A zero or negative span gives 0, which SqlClient treats as no limit. Otherwise
            // seconds round up: 0.2 s gives 1 and 90.5 s gives 91. Spans beyond int.MaxValue
            // seconds are capped.
            if (timeout <= TimeSpan.Zero) return 0;
            return (int)Math.Min(int.MaxValue, Math.Ceiling(timeout.TotalSeconds));
        }

        /// <summary>
        /// Runs the command and then frees its parameters so the caller may pass them again.
        /// </summary>
        private T Run<T>(string sql, TimeSpan? timeout, DbParameter[] parameters, Func<SqlCommand, T> execute, DbTransaction transaction = null)
        {
            // CreateCommand opens the connection here, before the try. A failure to open therefore
            // arrives as the plain SqlException, not as a SqlExecutionException.
            using var command = CreateCommand(sql, timeout, parameters, transaction);
            try
            {
                return execute(command);
            }
            catch (SqlException sqlException)
            {
                // Only SqlException is wrapped, together with the SQL text.
                // NoExceptionHandling_DataTable unwraps it again through InnerException.
                throw SqlExecutionException.From(sql, sqlException);
            }
            finally
            {
                // A SqlParameter can belong to only one command's collection. Clearing it here
                // lets the caller pass the same parameter objects in a later call.
                command.Parameters.Clear();
            }
        }

        public int ExecuteSqlCommand(string sql, params DbParameter[] parameters)
        {
            return Run(sql, null, parameters, c => c.ExecuteNonQuery());
        }

        public int ExecuteSqlCommand(string sql, TimeSpan commandTimeout, params DbParameter[] parameters)
        {
            return Run(sql, commandTimeout, parameters, c => c.ExecuteNonQuery());
        }

        public int ExecuteSqlCommand(string sql, CancellationToken cancelToken = default, TimeSpan? timeout = null, DbTransaction transaction = null, params DbParameter[] parameters)
        {
            cancelToken.ThrowIfCancellationRequested();
            return Run(sql, timeout, parameters, c =>
            {
                // A token that is already cancelled throws before any work starts. During the run,
                // cancellation calls SqlCommand.Cancel. The registration ends when ExecuteNonQuery
                // returns, so a later cancellation does not reach the disposed command.
                using (cancelToken.Register(c.Cancel))
                {
                    return c.ExecuteNonQuery();
                }
            }, transaction);
        }

        public object ExecuteScalar(string sql, TimeSpan? timeout = null, params DbParameter[] parameters)
        {
            return Run(sql, timeout, parameters, c => c.ExecuteScalar());
        }

        public void ExecuteScript(string sql, TimeSpan? timeout = null)
        {
            // Each batch runs as its own parameterless command under the same per-batch timeout. A
            // failing batch stops the loop, and the batches before it have already run.
            foreach (var batch in SplitBatches(sql))
                Run(batch, timeout, null, c => c.ExecuteNonQuery());
        }

        /// <summary>
        /// Splits a script at lines that hold only GO.
        /// </summary>
        public static IEnumerable<string> SplitBatches(string sql)
        {
            // A script of select 1, a GO line and select 2 gives two batches. Blank pieces, such
            // as those after a trailing GO or between two GO lines, are dropped. Null gives no
            // batches.
            return s_batchSeparator.Split(sql ?? string.Empty).Where(b => !string.IsNullOrWhiteSpace(b));
        }

        #endregion

        #region Typed results

        public DataTable DataTable(string sql, params DbParameter[] parameters) => DataTable(sql, null, parameters);

        public DataTable DataTable(string sql, TimeSpan? timeout, params DbParameter[] parameters)
        {
            return Run(sql, timeout, parameters, c =>
            {
                // Fill(DataTable) loads only the first result set; LastDataTable loads them all.
                var table = new DataTable();
                using (var adapter = new SqlDataAdapter(c))
                    adapter.Fill(table);
                return table;
            });
        }

        public DataTable NoExceptionHandling_DataTable(string sql, TimeSpan? timeout = null, params DbParameter[] parameters)
        {
            try
            {
                return DataTable(sql, timeout, parameters);
            }
            catch (SqlExecutionException e) when (e.InnerException is SqlException)
            {
                // Rethrowing the inner exception hands callers the SqlException type itself, with
                // its stack trace restarted here.
                throw (SqlException)e.InnerException;
            }
        }

        public DataTable RowLimitedDataTable(string sql, int maxRows, TimeSpan? timeout = null, params DbParameter[] parameters)
        {
            return Run(sql, timeout, parameters, c =>
            {
                var table = new DataTable();
                using (var reader = c.ExecuteReader())
                {
                    for (var i = 0; i < reader.FieldCount; i++)
                        table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));

                    var values = new object[reader.FieldCount];
                    // Count is tested before Read. With maxRows 2, rows 1 and 2 are read and no
                    // third row is fetched. With maxRows 0 or less, the table has columns but no
                    // rows.
                    while (table.Rows.Count < maxRows && reader.Read())
                    {
                        reader.GetValues(values);
                        table.Rows.Add(values);
                    }
                    // Cancelling before the reader is disposed stops the server from sending the
                    // rest of the result, which closing the reader would otherwise read through.
                    c.Cancel();
                }
                return table;
            });
        }

        public DataTable LastDataTable(string sql, TimeSpan? timeout = null, params DbParameter[] parameters)
        {
            return Run(sql, timeout, parameters, c =>
            {
                var dataSet = new DataSet();
                using (var adapter = new SqlDataAdapter(c))
                    adapter.Fill(dataSet);
                // Each result set becomes one table in order. The last one is returned, or null
                // when the batch returns none, for example when it only updates.
                return dataSet.Tables.Count > 0 ? dataSet.Tables[dataSet.Tables.Count - 1] : null;
            });
        }

        /// <summary>
        /// ExecuteScalar gives null when there is no row and DBNull when the first value is NULL;
        /// both count as missing here.
        /// </summary>
        private static bool IsNull(object value) => value == null || value is DBNull;

        public int Integer(string sql, params DbParameter[] parameters) => Integer(sql, null, parameters);

        /// <summary>
        /// The first column of the first row; throws when there is no row or it is NULL.
        /// </summary>
        public int Integer(string sql, TimeSpan? timeout, params DbParameter[] parameters)
        {
            var value = ExecuteScalar(sql, timeout, parameters);
            if (IsNull(value))
                throw new InvalidOperationException("The query returned no integer value.");
            // Other numeric types convert: a bigint 42 gives 42, while a bigint outside int range
            // throws OverflowException.
            return Convert.ToInt32(value);
        }

        public int? IntegerOrDefault(string sql, params DbParameter[] parameters) => IntegerOrDefault(sql, null, parameters);

        public int? IntegerOrDefault(string sql, TimeSpan? timeout, params DbParameter[] parameters)
        {
            var value = ExecuteScalar(sql, timeout, parameters);
            return IsNull(value) ? (int?)null : Convert.ToInt32(value);
        }

        public int IntegerOrZero(string sql, params DbParameter[] parameters) => IntegerOrDefault(sql, parameters) ?? 0;

        public int IntegerReturnZero(string sql, params DbParameter[] parameters) => IntegerOrDefault(sql, parameters) ?? 0;

        public List<int> IntList(string sql, params DbParameter[] parameters) => List<int>(sql, parameters);

        public bool Boolean(string sql, params DbParameter[] parameters) => Boolean(sql, null, parameters);

        /// <summary>
        /// The first column of the first row as a boolean; no row or NULL is false.
        /// </summary>
        public bool Boolean(string sql, TimeSpan? timeout, params DbParameter[] parameters)
        {
            var value = ExecuteScalar(sql, timeout, parameters);
            // Numbers convert as 0 to false and anything else to true; a string must read true or
            // false.
            return !IsNull(value) && Convert.ToBoolean(value);
        }

        public string String(string sql, params DbParameter[] parameters)
        {
            var value = ExecuteScalar(sql, null, parameters);
            if (IsNull(value))
                throw new InvalidOperationException("The query returned no string value.");
            return Convert.ToString(value);
        }

        public string StringOrDefault(string sql, TimeSpan? timeout = null, params DbParameter[] sqlParameters)
        {
            var value = ExecuteScalar(sql, timeout, sqlParameters);
            return IsNull(value) ? null : Convert.ToString(value);
        }

        public bool TryStringOrDefault(string sql, out string value, TimeSpan? timeout = null, params DbParameter[] parameters)
        {
            try
            {
                // Returns true with null when the query runs but yields no row or NULL. Only SQL
                // errors wrapped by Run give false; a failure to open the connection still throws.
                value = StringOrDefault(sql, timeout, parameters);
                return true;
            }
            catch (SqlExecutionException)
            {
                value = null;
                return false;
            }
        }

        public string SingleStringValue(string sql, params DbParameter[] parameters) => StringOrDefault(sql, null, parameters);

        public DateTime? NullableDateTime(string sql, TimeSpan? timeout = null, params DbParameter[] sqlParameters)
        {
            var value = ExecuteScalar(sql, timeout, sqlParameters);
            return IsNull(value) ? (DateTime?)null : Convert.ToDateTime(value);
        }

        public List<T> List<T>(string sql, params DbParameter[] parameters) => List<T>(sql, null, parameters);

        /// <summary>
        /// The first column of every row, NULLs as the type's default.
        /// </summary>
        public List<T> List<T>(string sql, TimeSpan? timeout, params DbParameter[] parameters)
        {
            // Only column 0 is read and extra columns are ignored. Each value goes through
            // ConvertValue.
            return Run(sql, timeout, parameters, c =>
            {
                var list = new List<T>();
                using (var reader = c.ExecuteReader())
                {
                    while (reader.Read())
                        list.Add(ConvertValue<T>(reader.GetValue(0)));
                }
                return list;
            });
        }

        /// <summary>
        /// NULL gives default(T), which is 0 for int and null for int?. A value already of type T
        /// is returned as it is. Otherwise a nullable T uses its underlying type: for int? and a
        /// boxed long 7, the target is int and ChangeType gives 7. Enum targets take the number
        /// through Enum.ToObject.
        /// </summary>
        internal static T ConvertValue<T>(object value)
        {
            if (IsNull(value)) return default;
            if (value is T typed) return typed;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target.IsEnum) return (T)Enum.ToObject(target, value);
            return (T)Convert.ChangeType(value, target);
        }

        #endregion

        #region Schema

        public bool DatabaseExists(string databaseName)
        {
            // count(*) always returns one row, so Integer does not throw for a missing database.
            return Integer("select count(*) from sys.databases where [name] = @name", new SqlParameter("@name", databaseName)) > 0;
        }

        public bool DatabaseExistsAndIsOnline(string databaseName)
        {
            return Integer("select count(*) from sys.databases where [name] = @name and [state_desc] = 'ONLINE'", new SqlParameter("@name", databaseName)) > 0;
        }

        /// <summary>
        /// Drops the database; an online one is first set to single user so open sessions do not block the drop.
        /// </summary>
        public void DatabaseDrop(string databaseName, bool isOnline = false)
        {
            // DDL takes no parameters, so names are bracket-quoted. The single_user step with
            // rollback immediate ends other sessions and rolls back their open transactions.
            // Dropping a database that does not exist fails with the server's error.
            var quoted = QuoteName(databaseName);
            if (isOnline)
                ExecuteSqlCommand($"alter database {quoted} set single_user with rollback immediate");
            ExecuteSqlCommand($"drop database {quoted}");
        }

        public void DatabaseRename(string databaseName, string newDatabaseName)
        {
            ExecuteSqlCommand($"alter database {QuoteName(databaseName)} modify name = {QuoteName(newDatabaseName)}");
        }

        /// <summary>
        /// Both databases are set to single user (ending their sessions), renamed through a
        /// temporary name, and opened to all users again; a failure rolls the names back.
        /// </summary>
        public void DatabaseSwap(string databaseName, string otherDatabaseName)
        {
            var a = QuoteName(databaseName);
            var b = QuoteName(otherDatabaseName);
            // With databaseName Live and otherDatabaseName Build, Live is renamed to Live_swap_
            // plus 8 hex digits, Build becomes Live, and the temporary name then becomes Build.
            var temporaryName = databaseName + "_swap_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var temporary = QuoteName(temporaryName);
            // db_id takes the name as a string value, so this builds an N'...' literal with quotes
            // doubled.
            string Literal(string name) => "N'" + name.Replace("'", "''") + "'";

            // The script has no GO line, so it runs as one batch and the try/catch covers all
            // three renames. If the temporary name exists, the first rename ran. If databaseName
            // also exists, the second rename ran too, so that database is renamed back to
            // otherDatabaseName before the temporary name returns to databaseName. Both databases
            // are opened to all users before throw rethrows the error.
            ExecuteScript($@"
alter database {a} set single_user with rollback immediate;
alter database {b} set single_user with rollback immediate;
begin try
    alter database {a} modify name = {temporary};
    alter database {b} modify name = {a};
    alter database {temporary} modify name = {b};
end try
begin catch
    if db_id({Literal(temporaryName)}) is not null
    begin
        if db_id({Literal(databaseName)}) is not null
            alter database {a} modify name = {b};
        alter database {temporary} modify name = {a};
    end;
    alter database {a} set multi_user;
    alter database {b} set multi_user;
    throw;
end catch
alter database {a} set multi_user;
alter database {b} set multi_user;");
        }

        public void DatabaseShrink(string databaseName, TimeSpan? timeout = null)
        {
            // Goes through the cancellable overload only to pass the timeout; a null timeout keeps
            // the command default.
            ExecuteSqlCommand($"dbcc shrinkdatabase ({QuoteName(databaseName)})", default, timeout);
        }

        public bool DorlavexDatabaseIsReady(string databaseName)
        {
            // All three conditions must hold on the same row. A database that is offline,
            // restoring or in single-user mode counts as not ready.
            return Integer("select count(*) from sys.databases where [name] = @name and [state_desc] = 'ONLINE' and [user_access_desc] = 'MULTI_USER'",
                new SqlParameter("@name", databaseName)) > 0;
        }

        public decimal GetDatabaseSize()
        {
            // sys.database_files.size is in 8 KB pages.
            var pages = ExecuteScalar("select sum(cast([size] as bigint)) from sys.database_files");
            // The sum is cast to bigint so that large files do not overflow int. For example, 1280
            // pages × 8 KB = 10240 KB, and 10240 / 1024 = 10 MB. With no rows the sum is NULL,
            // which gives 0.
            return pages == null || pages is DBNull ? 0m : Convert.ToDecimal(pages) * 8m / 1024m;
        }

        public string GetSQLServerHostPlatform()
        {
            return StringOrDefault("select [host_platform] from sys.dm_os_host_info") ?? "Windows";
        }

        public void CreateLogin(string loginName, string password)
        {
            // DDL takes no parameters, so the password is written as an escaped literal.
            ExecuteSqlCommand($"create login {QuoteName(loginName)} with password = N'{(password ?? string.Empty).Replace("'", "''")}'");
        }

        public int ExecuteStoredProcedure(string procedureName, TimeSpan? timeout, params (string name, object value)[] parameters)
        {
            // A null value becomes DBNull, because SqlClient sends a parameter whose Value is null
            // as not supplied. The parameters array itself must not be null.
            var sqlParameters = parameters.Select(p => (DbParameter)new SqlParameter(p.name, p.value ?? DBNull.Value)).ToArray();
            return Run(procedureName, timeout, sqlParameters, c =>
            {
                c.CommandType = CommandType.StoredProcedure;
                return c.ExecuteNonQuery();
            });
        }

        public bool LoginExists(string loginName)
        {
            return Integer("select count(*) from sys.server_principals where [name] = @name", new SqlParameter("@name", loginName)) > 0;
        }

        public bool DoesTableExist(string tableName, string schema = "dbo", TimeSpan? timeout = null)
        {
            // Only base tables count, so a view with the same name gives false. A null schema
            // means dbo, and only the current database is searched.
            return Integer("select count(*) from INFORMATION_SCHEMA.TABLES where [TABLE_TYPE] = 'BASE TABLE' and [TABLE_SCHEMA] = @schema and [TABLE_NAME] = @name",
                timeout, new SqlParameter("@schema", schema ?? "dbo"), new SqlParameter("@name", tableName)) > 0;
        }

        public bool DoesViewExist(string viewName, string schema = "dbo")
        {
            return Integer("select count(*) from INFORMATION_SCHEMA.VIEWS where [TABLE_SCHEMA] = @schema and [TABLE_NAME] = @name",
                new SqlParameter("@schema", schema ?? "dbo"), new SqlParameter("@name", viewName)) > 0;
        }

        public bool ColumnExists(string tableName, string columnName, string schema = "dbo")
        {
            return Integer("select count(*) from INFORMATION_SCHEMA.COLUMNS where [TABLE_SCHEMA] = @schema and [TABLE_NAME] = @table and [COLUMN_NAME] = @column",
                new SqlParameter("@schema", schema ?? "dbo"), new SqlParameter("@table", tableName), new SqlParameter("@column", columnName)) > 0;
        }

        /// <summary>
        /// True when selecting from the object succeeds (a view whose underlying objects are gone is not selectable).
        /// </summary>
        public bool IsSelectable(string schema, string objectName)
        {
            try
            {
                // top 0 makes the server bind and check the object without returning rows. Any SQL
                // error, such as a view over a dropped table, gives false.
                ExecuteScalar($"select top 0 1 from {QuoteName(schema)}.{QuoteName(objectName)}");
                return true;
            }
            catch (SqlExecutionException)
            {
                return false;
            }
        }

        public void DropTable(string tableName, string schema = "dbo")
        {
            // With if exists, dropping a missing table does nothing instead of raising an error.
            ExecuteSqlCommand($"drop table if exists {QuoteName(schema ?? "dbo")}.{QuoteName(tableName)}");
        }

        public void DropView(string viewName, string schema = "dbo")
        {
            ExecuteSqlCommand($"drop view if exists {QuoteName(schema ?? "dbo")}.{QuoteName(viewName)}");
        }

        public void CreateTable(string tableName, IEnumerable<(string, string)> columns, string schema = "dbo")
        {
            ExecuteSqlCommand(Shared.Extensions.SqlExtensions.CreateTableSql(tableName, columns, schema));
        }

        public IEnumerable<string> GetColumnNames(string tableName, string schema = "dbo")
        {
            return GetColumnNamesWithType(tableName, schema).Select(c => c.name).ToList();
        }

        /// <summary>
        /// The table's columns in order, each with its full type (nvarchar(50), decimal(18,2), nvarchar(max)) and whether it allows NULL.
        /// </summary>
        public IEnumerable<(string name, string type, bool isNullable)> GetColumnNamesWithType(string tableName, string schema = "dbo")
        {
            var table = DataTable(@"select [COLUMN_NAME], [DATA_TYPE], [CHARACTER_MAXIMUM_LENGTH], [NUMERIC_PRECISION], [NUMERIC_SCALE], [DATETIME_PRECISION], [IS_NULLABLE]
from INFORMATION_SCHEMA.COLUMNS where [TABLE_SCHEMA] = @schema and [TABLE_NAME] = @table order by [ORDINAL_POSITION]",
                new SqlParameter("@schema", schema ?? "dbo"), new SqlParameter("@table", tableName));
            // r[0] is COLUMN_NAME and r[6] is IS_NULLABLE. The list is built at once, and a table
            // that does not exist gives an empty list.
            return table.Rows.Cast<DataRow>().Select(r => ((string)r[0], FullTypeName(r), string.Equals((string)r[6], "YES", StringComparison.OrdinalIgnoreCase))).ToList();
        }

        private static string FullTypeName(DataRow row)
        {
            var dataType = (string)row[1];
            // nvarchar with length 50 gives nvarchar(50), and length -1 gives nvarchar(max).
            // decimal with 18 and 2 gives decimal(18,2). datetime2 with precision 7 gives
            // datetime2(7), and int stays int. Only the switch ignores case; the output keeps the
            // catalog's spelling.
            switch (dataType.ToLowerInvariant())
            {
                case "char":
                case "nchar":
                case "varchar":
                case "nvarchar":
                case "binary":
                case "varbinary":
                    var length = Convert.ToInt32(row[2]);
                    return $"{dataType}({(length == -1 ? "max" : length.ToString(System.Globalization.CultureInfo.InvariantCulture))})";
                case "decimal":
                case "numeric":
                    return $"{dataType}({Convert.ToInt32(row[3])},{Convert.ToInt32(row[4])})";
                case "datetime2":
                case "datetimeoffset":
                case "time":
                    return $"{dataType}({Convert.ToInt32(row[5])})";
                default:
                    return dataType;
            }
        }

        /// <summary>
        /// Quotes an identifier for SQL Server (brackets, with ] doubled).
        /// </summary>
        public static string QuoteName(string identifier) => "[" + (identifier ?? string.Empty).Replace("]", "]]") + "]";

        #endregion

        #region Bulk copy and messages

        public IWrappedSqlBulkCopy CreateBulkCopy(SqlBulkCopyOptions options)
        {
            // Opens the connection first and passes the current transaction, so bulk-copied rows
            // commit or roll back with it. The caller disposes the returned copy.
            Open();
            return new WrappedSqlBulkCopy(Connection, options, Transaction);
        }

        public void SetInfoMessageRedirect(StringBuilder builder)
        {
            SetInfoMessageOutputHandlers(message => builder.AppendLine(message));
        }

        public void SetInfoMessageRedirect(TextWriter writer)
        {
            SetInfoMessageOutputHandlers(message => writer.WriteLine(message));
        }

        /// <summary>
        /// Replaces any earlier redirect; messages are also passed on when a command raises an error.
        /// </summary>
        public void SetInfoMessageOutputHandlers(OutputDelegate outputHandlers)
        {
            // The previous handler is detached first, so at most one redirect is attached at a
            // time. Passing null only clears it.
            if (_infoMessageHandler != null)
                Connection.InfoMessage -= _infoMessageHandler;

            _infoMessageHandler = outputHandlers == null ? null : new SqlInfoMessageEventHandler((sender, e) => outputHandlers(e.Message));
            if (_infoMessageHandler != null)
            {
                // With this set to false, server errors still surface as exceptions from the
                // command rather than as InfoMessage events.
                Connection.FireInfoMessageEventOnUserErrors = false;
                Connection.InfoMessage += _infoMessageHandler;
            }
        }

        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            // Any uncommitted transaction is rolled back before the connection is disposed. With
            // disposing false nothing is released; derived classes extend cleanup through this
            // overload.
            DisposeTransaction();
            Connection.Dispose();
        }
    }
}
