using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// A database connection that opens itself on first use and runs SQL with parameters, an
    /// optional timeout and the connection's current transaction.
    /// </summary>
    public interface IWrappedDBConnection : IDBQueryableConnection, IDBModificationConnection, IDisposable
    {
        string DatabaseName { get; }
        string ConnectionString { get; }
        ConnectionState State { get; }

        void Open();
        Task OpenAsync(CancellationToken cancellationToken = default);
        void Close();

        int ExecuteSqlCommand(string sql, params DbParameter[] parameters);
        int ExecuteSqlCommand(string sql, TimeSpan commandTimeout, params DbParameter[] parameters);
        int ExecuteSqlCommand(string sql, CancellationToken cancelToken = default, TimeSpan? timeout = null, DbTransaction transaction = null, params DbParameter[] parameters);

        object ExecuteScalar(string sql, TimeSpan? timeout = null, params DbParameter[] parameters);

        new DataTable DataTable(string sql, params DbParameter[] parameters);
        new DataTable DataTable(string sql, TimeSpan? timeout, params DbParameter[] parameters);

        /// <summary>
        /// Like DataTable, but a failing command throws the <see cref="System.Data.SqlClient.SqlException"/> itself.
        /// </summary>
        DataTable NoExceptionHandling_DataTable(string sql, TimeSpan? timeout = null, params DbParameter[] parameters);

        int Integer(string sql, params DbParameter[] parameters);
        int Integer(string sql, TimeSpan? timeout, params DbParameter[] parameters);
        int? IntegerOrDefault(string sql, params DbParameter[] parameters);
        int? IntegerOrDefault(string sql, TimeSpan? timeout, params DbParameter[] parameters);
        int IntegerOrZero(string sql, params DbParameter[] parameters);
        int IntegerReturnZero(string sql, params DbParameter[] parameters);

        bool Boolean(string sql, params DbParameter[] parameters);
        bool Boolean(string sql, TimeSpan? timeout, params DbParameter[] parameters);

        string String(string sql, params DbParameter[] parameters);
        string StringOrDefault(string sql, TimeSpan? timeout = null, params DbParameter[] sqlParameters);
        bool TryStringOrDefault(string sql, out string value, TimeSpan? timeout = null, params DbParameter[] parameters);
        string SingleStringValue(string sql, params DbParameter[] parameters);
        DateTime? NullableDateTime(string sql, TimeSpan? timeout = null, params DbParameter[] sqlParameters);

        List<T> List<T>(string sql, params DbParameter[] parameters);
        List<T> List<T>(string sql, TimeSpan? timeout, params DbParameter[] parameters);
        List<int> IntList(string sql, params DbParameter[] parameters);

        /// <summary>
        /// Runs a script that may hold several batches separated by GO lines.
        /// </summary>
        void ExecuteScript(string sql, TimeSpan? timeout = null);

        void ChangeDatabaseAndOpen(string databaseName);
        new bool DatabaseExists(string databaseName);
        bool DatabaseExistsAndIsOnline(string databaseName);

        /// <summary>
        /// Drops the database; pass <paramref name="isOnline"/> for an online database so that open
        /// sessions are ended first.
        /// </summary>
        new void DatabaseDrop(string databaseName, bool isOnline = false);
        void DropTable(string tableName, string schema = "dbo");

        /// <summary>
        /// Creates a SQL Server login with a password.
        /// </summary>
        void CreateLogin(string loginName, string password);

        bool IsExistingTransaction { get; }
        void StartNewTransaction();
        void CommitTransaction(bool commitResultset = true);
        void DisposeTransaction();
    }
}
