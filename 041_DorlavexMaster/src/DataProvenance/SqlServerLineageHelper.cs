/*
 * Lists the SQL Server objects that depend on a given object, or that it depends on, by querying
 * the system functions sys.dm_sql_referencing_entities and sys.dm_sql_referenced_entities on a
 * connection from the injected factory. Both public methods follow the same path: switch the
 * connection to the object's database when it names another one, run a parameterised query on the
 * schema-qualified name, turn SQL failures into a SqlError, and map each row through
 * CreateSqlObjectFromDataRow. The rows are read before the connection is disposed, and the mapping
 * runs after the using block.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions.Connection;
using Shared.Extensions;
using Shared.Sql;
using Shared.Sql.Connection;

namespace Dorlavex.Master.DataProvenance
{
    public class SqlServerLineageHelper : ISqlLineageHelper
    {
        public SqlServerLineageHelper(IIsolatedReadCommittedSyncSqlConnectionFactory sqlConnectionFactory)
        {
            SqlConnectionFactory = sqlConnectionFactory;
        }

        private IIsolatedReadCommittedSyncSqlConnectionFactory SqlConnectionFactory { get; }

        public Result<IEnumerable<SqlObjectInfo>, SqlError> GetReferencingObjects(SqlObjectInfo sqlObject)
        {
            DataRowCollection rows;
            string queryDatabaseName;

            using (var dbConn = SqlConnectionFactory.CreateSqlConnection())
            {
                try
                {
                    // The switch happens only when the object names a database that differs from
                    // the connection's current one, so a null or empty Database keeps the
                    // connection's default. A SqlException raised here is returned as a failed
                    // result carrying the server error number.
                    if (!string.IsNullOrEmpty(sqlObject.Database) && sqlObject.Database != dbConn.DatabaseName)
                        dbConn.ChangeDatabaseAndOpen(sqlObject.Database);
                }
                catch (SqlException e)
                {
                    return new SqlError(e.Number, e.Message);
                }

                try
                {
                    // This is read after any switch, so rows without a database column are
                    // attributed to the database that was actually queried.
                    queryDatabaseName = dbConn.DatabaseName;

                    var sql =
                        "select distinct referencing_schema_name, referencing_entity_name from sys.dm_sql_referencing_entities (@objectName, 'object')";

                    // The object name goes in as a parameter rather than as part of the SQL text.
                    // The schema and the name are each passed through QuoteIdentifier and then
                    // joined with a dot.
                    rows = dbConn.DataTable(sql,
                        new SqlParameter("@objectName", sqlObject.Schema.QuoteIdentifier() + "." + sqlObject.Name.QuoteIdentifier())).Rows;
                }
                catch (SqlExecutionException e)
                {
                    // If there is no inner SqlException, the error gets a null number and the
                    // wrapper's message.
                    var sqlException = e.InnerException as SqlException;
                    return sqlException != null
                        ? new SqlError(sqlException.Number, sqlException.Message)
                        : new SqlError(null, e.Message);
                }
            }

            // ToList runs the mapping once here, so callers get a list that is already evaluated.
            return rows.Cast<DataRow>()
                .Select(row => CreateSqlObjectFromDataRow(queryDatabaseName, row))
                .ToList();
        }

        public Result<IEnumerable<SqlObjectInfo>, SqlError> GetReferencedObjects(SqlObjectInfo sqlObject)
        {
            DataRowCollection rows;
            string queryDatabaseName;

            using (var dbConn = SqlConnectionFactory.CreateSqlConnection())
            {
                try
                {
                    if (!string.IsNullOrEmpty(sqlObject.Database) && sqlObject.Database != dbConn.DatabaseName)
                        dbConn.ChangeDatabaseAndOpen(sqlObject.Database);
                }
                catch (SqlException e)
                {
                    return new SqlError(e.Number, e.Message);
                }

                try
                {
                    queryDatabaseName = dbConn.DatabaseName;

                    // is_ambiguous = 0 drops references that cannot be resolved to a single
                    // entity. referenced_database_name is the third column, which
                    // CreateSqlObjectFromDataRow reads when it is present.
                    var sql =
                        "select distinct referenced_schema_name, referenced_entity_name, referenced_database_name\r\n" +
                        "from sys.dm_sql_referenced_entities (@objectName, 'object')\r\n" +
                        "where is_ambiguous = 0";

                    rows = dbConn.DataTable(sql,
                        new SqlParameter("@objectName", sqlObject.Schema.QuoteIdentifier() + "." + sqlObject.Name.QuoteIdentifier())).Rows;
                }
                catch (SqlExecutionException e)
                {
                    var sqlException = e.InnerException as SqlException;
                    return sqlException != null
                        ? new SqlError(sqlException.Number, sqlException.Message)
                        : new SqlError(null, e.Message);
                }
            }

            return rows.Cast<DataRow>()
                .Select(row => CreateSqlObjectFromDataRow(queryDatabaseName, row))
                .ToList();
        }

        /// <summary>
        /// Columns are read by position: 0 is the schema, 1 is the entity name and 2 is an optional
        /// database. The referencing query returns two columns, so its database always falls back
        /// to queryDatabaseName. A DBNull in column 2 turns into an empty string through ToString
        /// and also falls back. For example, the row (null, "Orders", null) queried in "Sales"
        /// gives Sales.dbo.Orders.
        /// </summary>
        private SqlObjectInfo CreateSqlObjectFromDataRow(string queryDatabaseName, DataRow row)
        {
            var schema = row.ItemArray[0].ToString();
            // A null or empty schema defaults to dbo.
            if (string.IsNullOrEmpty(schema))
                schema = "dbo";

            var database = row.ItemArray.Length > 2 ? row.ItemArray[2].ToString() : queryDatabaseName;
            if (string.IsNullOrEmpty(database))
                database = queryDatabaseName;

            return new SqlObjectInfo(database, schema, row.ItemArray[1].ToString());
        }
    }
}
