/*
 * Inserts one row into dbo.[Warning] per call, describing a value in a data item's column together
 * with an action, a target type and a row id.
 */
using System;
using System.Data.SqlClient;
using Shared.Extensions;
using Shared.Sql;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild;

class WarningLogger
{
	private IWrappedSqlConnection buildSqlConnection;

	public WarningLogger(IWrappedSqlConnection buildSqlConnection)
	{
		this.buildSqlConnection = buildSqlConnection;
	}

	public void Log(string dataItemName, string column, string value, string action, string targetType, int rowID)
	{
		// The value argument is stored in the [Row] column. TABLOCK takes a table lock for the
		// insert.
		var sql = "insert into dbo.[Warning] WITH (TABLOCK) ([DataItem], [Column],[Row], [Action], [TargetDataType], [RowID]) " +
							"Values (@name, @column, @value, @action, @targetType, @rowID)";

		// A null targetType is sent as DBNull.Value so the row stores SQL NULL.
		buildSqlConnection.ExecuteSqlCommand(sql, new SqlParameter[] {
			new SqlParameter("@name", dataItemName),
			new SqlParameter("@column", column),
			new SqlParameter("@value", value),
			new SqlParameter("@action", action),
			new SqlParameter("@targetType", targetType != null ? (object)targetType : DBNull.Value),
			new SqlParameter("@rowID", rowID)
		});
	}
}
