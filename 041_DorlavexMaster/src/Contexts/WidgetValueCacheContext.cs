/*
 * Keeps one cached payload for each pair of user and widget in the WidgetValueCache table, using
 * parameterized SQL on its own connection instead of the entity set. A read returns the payload
 * together with the moment it was written, or null when no row exists. A write inserts or
 * overwrites that row and stamps it with the current UTC time from the injected provider. Each
 * call opens a connection and disposes it when the call ends.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Models;
using Shared.DateTimeProvider;

namespace Dorlavex.Master.Contexts
{
	internal class WidgetValueCacheContext : IWidgetValueCacheContext
	{
		public WidgetValueCacheContext(IMasterSqlConnectionFactory masterSqlConnectionFactory, IDateTimeProvider dateTimeProvider)
		{
			MasterSqlConnectionFactory = masterSqlConnectionFactory;
			DateTimeProvider = dateTimeProvider;
		}

		private IMasterSqlConnectionFactory MasterSqlConnectionFactory { get; }

		private IDateTimeProvider DateTimeProvider { get; }

		public WidgetValueCacheValue? FindCachedValue(int userId, int widgetId)
		{
			var sql =
				"SELECT Payload, Moment FROM dbo.[WidgetValueCache] WHERE UserID = @UserID AND WidgetID = @WidgetID";
			using (var connection = MasterSqlConnectionFactory.CreateSqlConnection())
			{
				var table = connection.DataTable(
					sql,
					new SqlParameter("@UserID", userId),
					new SqlParameter("@WidgetID", widgetId));

				// No row means no cache entry. Only the first row is read, because the write below
				// inserts a row only when the pair is absent.
				if (table.Rows.Count == 0)
					return null;
				var row = table.Rows[0];
				// The as cast gives null for a database NULL payload rather than throwing.
				var payload = row[0] as string;
				var moment = Convert.ToDateTime(row[1]);
				return new WidgetValueCacheValue(payload, moment);
			}
		}

		public void SetCachedValue(int userId, int widgetId, string value)
		{
			var moment = DateTimeProvider.GetDateTimeUtcNow();
			// MERGE does the upsert in one statement: a matching pair gets the new Payload and
			// Moment, and otherwise a row is inserted. Callers therefore never need to check
			// whether an entry exists before writing.
			var sql = @"
                MERGE dbo.[WidgetValueCache] AS tgt
                USING (SELECT @UserID, @WidgetID, @Payload, @Moment) as src (UserID, WidgetID, Payload, Moment)
                ON (tgt.UserID = src.UserID AND tgt.WidgetID = src.WidgetID)
                WHEN MATCHED THEN
                    UPDATE SET Payload = src.Payload, Moment = src.Moment
                WHEN NOT MATCHED THEN
                    INSERT (UserID, WidgetID, Payload, Moment)
                    VALUES (src.UserID, src.WidgetID, src.Payload, src.Moment);
            ";
			using (var connection = MasterSqlConnectionFactory.CreateSqlConnection())
			{
				connection.ExecuteSqlCommand(
					sql,
					new SqlParameter("@UserID", userId),
					new SqlParameter("@WidgetID", widgetId),
					new SqlParameter("@Payload", value),
					new SqlParameter("@Moment", moment));
			}
		}
	}
}
