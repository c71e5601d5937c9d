/*
 * Records when the tables a database depends on last changed, and answers whether any changed
 * since the latest build. Dependencies come from a Graph<Dependency> and are grouped by database
 * name. They include unknown-SQL nodes outside system databases, plus sync items mapped to the
 * organisation's sync database under schema sync. TryAddTriggersToDependencies does the setup: per
 * database it creates dbo.TableChange if missing and installs on each table an
 * insert/update/delete trigger that stamps that table's row with the current UTC time.
 * AnyDependencyUpdatedSinceLastBuild compares those stamps with the latest build's start time, and
 * it treats missing rows or read errors as a change.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using CSharpFunctionalExtensions;
using NLog;
using Dorlavex.Identity;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.DataProvenance;
using Dorlavex.Sync.Server.Item;
using Shared.Extensions;
using Shared.Logging.Logger.ApplicationErrors;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
	public class DatabaseLastUpdateChecker : IDatabaseLastUpdateChecker
	{
		private static ILogger Logger { get; } = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Compared case-insensitively with each unknown-SQL object's database; objects in these
		/// databases are neither given triggers nor checked.
		/// </summary>
		private static readonly string[] SYSTEM_DBS = { "master", "model", "msdb", "Resource", "tempdb" };

		public DatabaseLastUpdateChecker(
			IAnyDbConnectionFactory connectionFactory,
			IItemRepository items,
			IApplicationErrorLogger applicationErrorLogger,
			ILogBuildContext logBuildContext,
			IOrganisation organisation)
		{
			this.ConnectionFactory = connectionFactory;
			this.Items = items;
			this.ApplicationErrorLogger = applicationErrorLogger;
			this.LogBuildContext = logBuildContext;
			this.Organisation = organisation;
		}

		private IAnyDbConnectionFactory ConnectionFactory { get; }

		private IItemRepository Items { get; }

		private IApplicationErrorLogger ApplicationErrorLogger { get; }

		private ILogBuildContext LogBuildContext { get; }

		private IOrganisation Organisation { get; }

		/// <summary>
		/// The composite primary key allows at most one row per schema and table, which the count
		/// check in AnyDependencyUpdatedSince relies on.
		/// </summary>
		private const string CREATE_TABLE_CHANGE_TABLE_SQL = @"
if not exists (select * from INFORMATION_SCHEMA.TABLES where table_schema = 'dbo' and table_name = 'TableChange')
begin
    create table [dbo].[TableChange] (
        [SchemaName] sysname not null
        ,[TableName] sysname not null
        ,[LastChangeUtc] datetime2(3) not null
        ,constraint PK_TableChange primary key ([SchemaName], [TableName])
    )
end
go
";

		/// <summary>
		/// Forms the _UpdateLastChange_v suffix of trigger names, and a table counts as tracked
		/// only if it has a trigger with the current suffix. Raising this value gives every table a
		/// new trigger, and this code leaves triggers with older suffixes in place.
		/// </summary>
		private const int TRIGGER_VERSION = 1;

		/// <summary>
		/// Works one database at a time. An exception stops the loop at that database, leaving
		/// earlier databases already set up; it is logged to both loggers and false is returned.
		/// </summary>
		public bool TryAddTriggersToDependencies(int databaseId, Graph<Dependency> dbUsesWhat)
		{
			try
			{
				foreach (var group in GetUsedDbObjectsByDatabase(dbUsesWhat))
				{
					using (var connection = this.ConnectionFactory.CreateSqlConnection(group.Key))
					{
						connection.ExecuteScript(CREATE_TABLE_CHANGE_TABLE_SQL);

						// GroupBy never yields an empty group, so the generated VALUES list has at
						// least one row.
						var sql = GetCheckAndAddSQL(group.Count());
						connection.ExecuteSqlCommand(sql, ObjectsToParameters(group));
					}
				}
			}
			catch (Exception e)
			{
				Logger.Error(e, "Failure to add/check TableChange triggers to DatabaseId {database.id}", databaseId);
				this.ApplicationErrorLogger.Log(e, $"Failure to add/check TableChange triggers to DatabaseId {databaseId}.");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Produces two parameters per object, in group order. For example, dbo.A and sync.B give
		/// schema0=dbo, table0=A, schema1=sync and table1=B. Every SQL builder here uses the same
		/// zero-based numbering, so the group's order must not change between building the SQL and
		/// building its parameters.
		/// </summary>
		private static DbParameter[] ObjectsToParameters(IEnumerable<DbObject> dbObjects)
		{
			return dbObjects
				.SelectMany((dbObj, i) => new DbParameter[]
				{
					new SqlParameter(SchemaParameter(i), dbObj.Schema),
					new SqlParameter(TableParameter(i), dbObj.TableName)
				})
				.ToArray();
		}

		/// <summary>
		/// When Latest has no value, the Maybe chain yields false, so the dependencies are reported
		/// as unchanged.
		/// </summary>
		public bool AnyDependencyUpdatedSinceLastBuild(int databaseId, Graph<Dependency> dbUsesWhat)
		{
			return this.LogBuildContext.GetBuildHistory(databaseId).Latest
				.Map(log => log.StartDateTimeUtc)
				.Map(lastBuildStartTime => this.AnyDependencyUpdatedSince(databaseId, dbUsesWhat, lastBuildStartTime))
				.GetValueOrDefault(false);
		}

		/// <summary>
		/// Returns true at the first database where a check finds a change or a missing row, or
		/// throws. It returns false only after every group passes both queries.
		/// </summary>
		private bool AnyDependencyUpdatedSince(int databaseId, Graph<Dependency> dbUsesWhat, DateTimeOffset lastBuildStartTime)
		{
			var groups = this.GetUsedDbObjectsByDatabase(dbUsesWhat);
			foreach (var group in groups)
			{
				try
				{
					using (var connection = this.ConnectionFactory.CreateSqlConnection(group.Key))
					{
						// reset numbering on parameters to match results in call parameters in ObjectsToParameters(group)
						var tableMatcher = string.Join(" OR\r\n", Enumerable.Range(0, group.Count()).Select(i =>
							$"([SchemaName] = @{SchemaParameter(i)} AND [TableName] = @{TableParameter(i)})"));

						// The primary key lets each matcher hit at most one row, so COUNT(*)
						// equals the object count only when every object has a TableChange row.
						// For example, three objects with two rows give 0, and a change is
						// reported. A table listed twice in the group also makes the count fall
						// short.
						if (!connection.Boolean(
							$"SELECT CASE WHEN COUNT(*) = @expectedCount THEN CONVERT(BIT, 1) ELSE CONVERT(BIT, 0) END FROM dbo.TableChange WHERE {tableMatcher}",
							ObjectsToParameters(group).AppendSingle(new SqlParameter("expectedCount", group.Count())).ToArray()))
						{
							// we've got an item which doesn't have a table change, we assume it has changed
							Logger.Warn("Missing entry in TableChange for database {database.id}. Assuming data has changed", databaseId);
							return true;
						}

						if (connection.Boolean(
							$@"IF EXISTS
    (SELECT 1 FROM dbo.TableChange WHERE ({tableMatcher}) AND [LastChangeUtc] > @lastBuildStartTime)
    SELECT CONVERT(BIT, 1)
ELSE
    SELECT CONVERT(BIT, 0)",
							ObjectsToParameters(group).AppendSingle(new SqlParameter("lastBuildStartTime", lastBuildStartTime)).ToArray()))
						{
							return true;
						}
					}
				}
				catch (Exception e)
				{
					// An error counts as a change for this database and ends the scan.
					Logger.Error(e, "Failed to read from TableChange table in database {DatabaseName}. Assuming that data has changed", group.Key);
					this.ApplicationErrorLogger.Log(e, "Failed to read from TableChange table in database " + group.Key + ". Assuming that data has changed.");
					return true;
				}
			}

			return false;
		}

		private class DbObject
		{
			public DbObject(string database, string schema, string tableName)
			{
				this.Database = database;
				this.Schema = schema;
				this.TableName = tableName;
			}

			public string Database { get; }

			public string Schema { get; }

			public string TableName { get; }
		}

		/// <summary>
		/// ToList materialises the groups, so Items.GetByID runs once per sync item and not on
		/// every later enumeration.
		/// </summary>
		private IEnumerable<IGrouping<string, DbObject>> GetUsedDbObjectsByDatabase(Graph<Dependency> dbUsesWhat)
		{
			var dbObjs = new List<DbObject>();
			var syncDatabaseName = this.Organisation.SyncDatabase;
			foreach (var nodeTo in dbUsesWhat.Nodes.Where(t => t.Value.NodeType == DependencyNodeType.UnknownSql))
			{
				// For UnknownSql nodes, ExtraData supplies the database and schema, and the node's
				// name supplies the table name.
				var unknownSqlObject = nodeTo.Value.ExtraData as ExtraUnknownSqlObjectData;
				if (!SYSTEM_DBS.Contains(unknownSqlObject.Database, StringComparison.InvariantCultureIgnoreCase))
				{
					var dbObj = new DbObject(unknownSqlObject.Database, unknownSqlObject.Schema, nodeTo.Value.Name);
					dbObjs.Add(dbObj);
				}
			}

			foreach (var nodeTo in dbUsesWhat.Nodes.Where(t => t.Value.NodeType == DependencyNodeType.SyncItem))
			{
				var tableName = this.Items.GetByID(nodeTo.Value.ID).ObjectName;
				var dbObj = new DbObject(syncDatabaseName, "sync", tableName);
				dbObjs.Add(dbObj);
			}

			return dbObjs.GroupBy(v => v.Database).ToList();
		}

		private static string SchemaParameter(int number) => $"schema{number}";

		private static string TableParameter(int number) => $"table{number}";

		private static string GetCheckAndAddSQL(int numDbObjects)
		{
			string valuesSql = string.Join(
				",\r\n",
				Enumerable.Range(0, numDbObjects).Select(i => $"(@{SchemaParameter(i)}, @{TableParameter(i)})"));

			// Quotes in schema and table names are doubled because the names are embedded as
			// string literals in the dynamic trigger body, while QUOTENAME wraps them as
			// identifiers. After creating the trigger, the script stamps the table's TableChange
			// row with SYSUTCDATETIME(). A newly tracked table therefore always has a row, and it
			// reads as changed compared with a build that started earlier.
			string checkSql = $@"
		) as x(schema_name, table_name)
) as i
INNER JOIN sys.tables as t
	ON i.schema_id = t.schema_id
		AND i.table_name = t.name 
LEFT JOIN sys.triggers as tr
  ON tr.parent_id = t.object_id
		AND tr.name LIKE '%_UpdateLastChange_v{TRIGGER_VERSION}'
WHERE tr.object_id IS NULL
;


open @tableCursor
fetch next from @tableCursor into @schemaName, @tableName
while(@@fetch_status = 0)
begin
    declare @sql NVARCHAR(max);
	declare @triggerName NVARCHAR(250);
    declare @escapedSchemaName NVARCHAR(250);
    declare @escapedTableName NVARCHAR(250);

	SET @triggerName = @tableName + N'_UpdateLastChange_v{TRIGGER_VERSION}';
    SET @escapedSchemaName = replace(@schemaName, '''', '''''');
    SET @escapedTableName = replace(@tableName, '''', '''''');

    set @sql = N'CREATE TRIGGER '+ QUOTENAME(@schemaName)+ '.'+QUOTENAME(@triggerName)+' ON '+QUOTENAME(@schemaName)+'.'+QUOTENAME(@tableName)+' ' + 
		'AFTER INSERT, UPDATE, DELETE AS BEGIN '  +
		'    SET NOCOUNT ON; ' +
        '    UPDATE dbo.TableChange SET LastChangeUtc = SYSUTCDATETIME() WHERE SchemaName = '''+@escapedSchemaName+''' AND TableName = '''+@escapedTableName+'''; ' +
        '    IF @@rowcount = 0 BEGIN INSERT dbo.TableChange(SchemaName, TableName, LastChangeUtc) VALUES('''+@escapedSchemaName+''' , '''+@escapedTableName+''',  SYSUTCDATETIME()); END; ' +
		'END;';

    IF NOT EXISTS (
            SELECT 1 FROM sys.triggers tr
            INNER JOIN sys.tables ta
                ON tr.[parent_id] = ta.[object_id]
                AND tr.[name] = @triggerName
                AND ta.[schema_id] = SCHEMA_ID(@schemaName)
    )
        EXEC sp_executesql @sql;

	/* apply the affect of the trigger now */
	set @sql = N'BEGIN UPDATE dbo.TableChange SET LastChangeUtc = SYSUTCDATETIME() WHERE SchemaName = @schemaName AND TableName = @tableName; ' +
		'    IF @@rowcount = 0 INSERT dbo.TableChange(SchemaName, TableName, LastChangeUtc) VALUES(@schemaName , @tableName,  SYSUTCDATETIME()); END';

    EXEC sp_executesql @sql, N'@schemaName NVARCHAR(250), @tableName NVARCHAR(250)', @schemaName, @tableName;

    fetch next from @tableCursor into @schemaName, @tableName
end

close @tableCursor
deallocate @tableCursor
";
			// The head ends with 'from (values ', valuesSql supplies the rows, and checkSql opens
			// with the closing ') as x(...)'. For example, two objects give values (@schema0,
			// @table0), (@schema1, @table1).
			return @"
declare @tableCursor cursor,
        @tableName nvarchar(250),
        @schemaName nvarchar(250)

/* cursor for iterating*/
set @tableCursor = cursor for SELECT i.schema_name, i.table_name FROM (
	select 
		SCHEMA_ID(x.schema_name) as schema_id,
		x.schema_name,
		x.table_name
 	from (values " + valuesSql + checkSql;
		}
	}
}
