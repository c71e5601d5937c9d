using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Text;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// A SQL Server connection with the schema and script helpers that the parts use.
    /// </summary>
    public interface IWrappedSqlConnection : IWrappedDBConnection
    {
        void ChangeDatabase(string databaseName);

        void DatabaseRename(string databaseName, string newDatabaseName);

        /// <summary>
        /// Exchanges the names of two databases, e.g. puts a freshly built database in place of the live one.
        /// </summary>
        void DatabaseSwap(string databaseName, string otherDatabaseName);
        void DatabaseShrink(string databaseName, TimeSpan? timeout = null);

        /// <summary>
        /// True when the database exists, is online and open to all users.
        /// </summary>
        bool DorlavexDatabaseIsReady(string databaseName);

        /// <summary>
        /// The size of the current database's files in MB.
        /// </summary>
        decimal GetDatabaseSize();

        /// <summary>
        /// "Windows" or "Linux".
        /// </summary>
        string GetSQLServerHostPlatform();

        /// <summary>
        /// Runs a stored procedure with (name, value) parameters; returns the rows affected.
        /// </summary>
        int ExecuteStoredProcedure(string procedureName, TimeSpan? timeout, params (string name, object value)[] parameters);
        bool LoginExists(string loginName);

        bool DoesTableExist(string tableName, string schema = "dbo", TimeSpan? timeout = null);
        bool DoesViewExist(string viewName, string schema = "dbo");
        bool ColumnExists(string tableName, string columnName, string schema = "dbo");
        bool IsSelectable(string schema, string objectName);
        void DropView(string viewName, string schema = "dbo");
        void CreateTable(string tableName, IEnumerable<(string, string)> columns, string schema = "dbo");
        IEnumerable<string> GetColumnNames(string tableName, string schema = "dbo");
        IEnumerable<(string name, string type, bool isNullable)> GetColumnNamesWithType(string tableName, string schema = "dbo");

        DataTable RowLimitedDataTable(string sql, int maxRows, TimeSpan? timeout = null, params DbParameter[] parameters);

        /// <summary>
        /// The last result set that the batch returns.
        /// </summary>
        DataTable LastDataTable(string sql, TimeSpan? timeout = null, params DbParameter[] parameters);

        SqlCommand CreateSqlCommand(string sql);
        IWrappedSqlBulkCopy CreateBulkCopy(SqlBulkCopyOptions options);
        SqlConnection GetUnderlyingConnection();

        /// <summary>
        /// Copies the server's PRINT and informational messages into the builder.
        /// </summary>
        void SetInfoMessageRedirect(StringBuilder builder);
        void SetInfoMessageRedirect(TextWriter writer);
        void SetInfoMessageOutputHandlers(OutputDelegate outputHandlers);
    }
}
