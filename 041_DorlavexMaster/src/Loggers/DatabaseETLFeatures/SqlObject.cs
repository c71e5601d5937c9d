/*
 * Walks SQL Server dependency metadata to find the underlying objects that a database object reads
 * from. GetLeafReferencedEntities lists the objects this one references and recurses into each one
 * that is a view, so views are replaced by what they reference and only non-view objects are
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Shared.Extensions;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Loggers.DatabaseETLFeatures;

public class SqlObject
{
    private bool? _isView;

    public SqlObject(string database, string schema, string name)
    {
        Database = database;
        Schema = schema;
        Name = name;
    }

    public string Database { get; }
    public string Name { get; }
    public string Schema { get; }
    private string QuotedDatabase => Database.QuoteIdentifier();
    private string QuotedSchemaAndName => Schema.QuoteIdentifier() + "." + Name.QuoteIdentifier();

    public IEnumerable<SqlObject> GetLeafReferencedEntities(IWrappedSqlConnection syncSqlConnection)
    {
        var result = new List<SqlObject>();
        // The database name goes into the SQL text because a three-part name prefix cannot be a
        // parameter; the schema-qualified object name is passed as a parameter.
        var sql =
            @"SELECT DISTINCT [referenced_database_name], [referenced_schema_name], [referenced_entity_name] " +
            $"\r\nFROM {QuotedDatabase}.[sys].[dm_sql_referenced_entities](@referencingName, 'object')";
        var dataTable = syncSqlConnection.DataTable(sql, new SqlParameter("@referencingName", QuotedSchemaAndName));
        foreach (var row in dataTable.AsEnumerable())
        {
            var databaseName = row.Field<string?>("referenced_database_name");
            var schemaName = row.Field<string?>("referenced_schema_name");
            // A blank referenced database means this object's own database, and a blank schema is
            // taken as dbo.
            var referencedName = new SqlObject(
                string.IsNullOrWhiteSpace(databaseName) ? Database : databaseName!,
                string.IsNullOrWhiteSpace(schemaName) ? "dbo" : schemaName!,
                row.Field<string>("referenced_entity_name"));

            // The same leaf can be returned more than once when several branches reach it, because
            // DISTINCT applies to a single query only.
            if (referencedName.IsView(syncSqlConnection))
                result.AddRange(referencedName.GetLeafReferencedEntities(syncSqlConnection));
            else
                result.Add(referencedName);
        }
        return result;
    }

    private bool IsView(IWrappedSqlConnection syncSqlConnection)
    {
        if (_isView.HasValue) return _isView.Value;
        var sql = @"SELECT [type] FROM " + QuotedDatabase + @".[sys].[objects] " +
                  "\r\nWHERE [object_id] = OBJECT_ID(@objectName)";
        var viewScalar = syncSqlConnection.StringOrDefault(sql, null,
            new SqlParameter("@objectName", QuotedDatabase + "." + QuotedSchemaAndName));
        // sys.objects.type is char(2), so the value is trimmed before it is compared with V, the
        // view type code; an object that is not found yields null and counts as not a view.
        _isView = viewScalar != null && viewScalar.Trim().Equals("v", StringComparison.OrdinalIgnoreCase);
        return _isView.Value;
    }
}
