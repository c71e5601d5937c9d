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
        /// <summary>
        /// Runs a script that may hold several batches separated by GO lines.
        /// </summary>
        void ExecuteScript(string sql, TimeSpan? timeout = null);

        void ChangeDatabase(string databaseName);
        void ChangeDatabaseAndOpen(string databaseName);

        bool DatabaseExists(string databaseName);
        bool DatabaseExistsAndIsOnline(string databaseName);
        void DatabaseDrop(string databaseName, bool isOnline);
        void DatabaseRename(string databaseName, string newDatabaseName);
        bool LoginExists(string loginName);

        bool DoesTableExist(string tableName, string schema = "dbo", TimeSpan? timeout = null);
        bool DoesViewExist(string viewName, string schema = "dbo");
        bool ColumnExists(string tableName, string columnName, string schema = "dbo");
        bool IsSelectable(string schema, string objectName);
        void DropTable(string tableName, string schema = "dbo");
        void DropView(string viewName, string schema = "dbo");
        void CreateTable(string tableName, IEnumerable<string> columnDefinitions, string schema = "dbo");
        IEnumerable<string> GetColumnNames(string tableName, string schema = "dbo");
        IEnumerable<(string name, string type)> GetColumnNamesWithType(string tableName, string schema = "dbo");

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
