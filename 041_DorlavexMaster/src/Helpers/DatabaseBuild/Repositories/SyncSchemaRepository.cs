/*
 * Builds qualified names for objects in the sync schema and creates or drops tables and views
 * there. The static helpers quote names and prefix [sync]. For bracketed subqueries, they insert
 * the database name before any sync or dbo schema prefix. The instance methods run their SQL on
 * one sync connection with a fixed timeout and drop any existing object before creating a new one.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using NLog;
using Logger = NLog.Logger;
using Shared.Extensions;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Repositories
{
    public class SyncSchemaRepository : ISyncSchemaRepository
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        public SyncSchemaRepository(
            IWrappedDBConnection syncDbConnection,
            TimeSpan timeout)
        {
            SyncDbConnection = syncDbConnection;
            Timeout      = timeout;
        }

        private IWrappedDBConnection SyncDbConnection { get; }
        private TimeSpan Timeout              { get; }

        /// <summary>
        /// Converts  a string to Build database naming conventions. Adds [sync] schema if not present and 
        /// encloses the table name in Sql quoting characters.
        /// </summary>
        /// <param name="tableSource">Name of a sql table.</param>
        /// <returns>Formatted sql table source.</returns>
        public static string GetQualifiedName(string tableSource)
        {
            // If tableSource starts with '[sync]', don't prefix sync
            var isSyncName = tableSource.StartsWith("[sync]");
            // If tableSource is surrounded by parentheses, leave it as is
            var isViewTableName = tableSource.StartsWith("(") && tableSource.EndsWith(")");

            // For example, [Orders] becomes [sync].[Orders], while [sync].[Orders] and (SELECT
            // ...) come back unchanged.
            if (isSyncName || isViewTableName)
                return tableSource;

            var quotedSource = ForceQuoted(tableSource);

            return $"[sync].{quotedSource}";
        }

        /// <summary>
        /// Matches sync or dbo, bracketed or not and in any letter case, followed by a dot. It
        /// skips a match when a dot or word character comes just before it, so names already
        /// prefixed by a database, and longer words ending in dbo, are left alone.
        /// </summary>
        private static Regex schemaRegex = new Regex(@"(?<!\.|\w)((?:\[sync\])|(?:sync)|(?:\[dbo\])|(?:dbo))\.", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public static string FullyQualifyRegex(string tableSource, string quotedDbName)
        {
            // Any $ in the database name is doubled so Regex.Replace treats it literally, and $1
            // puts back the matched schema. For example, (SELECT x FROM dbo.z) with [Db] gives
            // (SELECT x FROM [Db].dbo.z).
            var replacement = quotedDbName.Replace("$", "$$") + ".$1.";
            return schemaRegex.Replace(tableSource, replacement);
        }

        public static string FullyQualifiedSource(string tableSource, string quotedDbName)
        {
            if (tableSource.StartsWith("(") && tableSource.EndsWith(")")) // (SELECT x FROM dbo.z)
                return FullyQualifyRegex(tableSource, quotedDbName);
            // Plain names get both the database and the sync schema, so [Orders] with [Db] gives
            // [Db].[sync].[Orders].
            return $"{quotedDbName}.{GetQualifiedName(tableSource)}";
        }

        public static string ForceQuoted(string identifier) =>
            (identifier.StartsWith("[") && identifier.EndsWith("]")) ? identifier : identifier.QuoteIdentifier();

        public void CreateTable(ITableCreatorStatement select)
        {
            // Dropping first lets the statement be rerun, since SELECT INTO fails when the target
            // table already exists.
            DropTable(select.TargetTable);
            SyncDbConnection.ExecuteSqlCommand(select.SQL, cancelToken: default, Timeout);
        }

        public void CreateView(CreateViewStatement create)
        {
            DropView(create.TargetView);
            SyncDbConnection.ExecuteSqlCommand(create.SQL, cancelToken: default, Timeout);
        }

        public void DropTable(string tableName)
        {
            // The existence check compares the bare name passed in against INFORMATION_SCHEMA,
            // while the DROP uses the qualified name. Any failure is logged as a warning and
            // swallowed, so CreateTable still goes on to the create step.
            var sql = $"IF EXISTS (SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'sync' AND TABLE_NAME = @tableName) DROP TABLE {GetQualifiedName(tableName)}";
            try
            {
                SyncDbConnection.ExecuteSqlCommand(sql, cancelToken: default, Timeout, transaction: null, new SqlParameter("@tableName", tableName));
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Unable to drop view " + tableName);
            }
        }

        public void DropView(string viewName)
        {
            var sql = $"IF EXISTS (SELECT TABLE_NAME FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_SCHEMA = 'sync' AND TABLE_NAME = @viewName) DROP VIEW {GetQualifiedName(viewName)}";
            try
            {
                SyncDbConnection.ExecuteSqlCommand(sql, cancelToken: default, Timeout, transaction: null, new SqlParameter("@viewName", viewName));
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Unable to drop view " + viewName);
            }
        }

        public string GetSyncDatabaseName()
        {
            return SyncDbConnection.DatabaseName;
        }
    }
}
