/*
 * Runs build-database commands over one wrapped connection with a fixed timeout: creating
 * temporary tables, filling them and switching identity insertion.
 */
using System;
using System.Data.Common;
using CSharpFunctionalExtensions;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Repositories
{
    public class BuildSchemaRepository : IBuildSchemaRepository
    {
        public BuildSchemaRepository(
            IWrappedSqlConnection buildDbConnection,
            TimeSpan timeout)
        {
            BuildDbConnection = buildDbConnection;
            Timeout        = timeout;
        }

        private IWrappedSqlConnection BuildDbConnection { get; }
        private TimeSpan Timeout              { get; }

        public void CreateTempHashTable(ITableCreatorStatement select)
        {
            BuildDbConnection.ExecuteSqlCommand(select.SQL, cancelToken: default, Timeout);
        }

        /// <summary>
        /// Unlike the other two methods, this one catches failures and returns them as a failed
        /// Result instead of throwing. The table name is placed into the SQL text as given, not
        /// passed as a parameter.
        /// </summary>
        public Result TrySetIdentityInsertion(string tableName, bool isEnabled)
        {
            var value = isEnabled ? "ON" : "OFF";
            return Result.Try(() => BuildDbConnection.ExecuteSqlCommand($"SET IDENTITY_INSERT {tableName} {value}", cancelToken: default, Timeout));
        }

        public void PopulateTempHashTable(IInsertIntoStatement insertInto, DbParameter[] parameters)
        {
            // The parameters travel with the statement, and no transaction is used.
            BuildDbConnection.ExecuteSqlCommand(insertInto.SQL, cancelToken: default, Timeout, transaction: null, parameters);
        }
    }
}
