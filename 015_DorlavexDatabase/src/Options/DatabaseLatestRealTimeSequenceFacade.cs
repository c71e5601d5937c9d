/*
 * Stores the last accepted sequence number of one real-time item under its own Options key, so
 * item 7 uses "LatestRealTimeSequenceNumber_7". It builds its SQL directly instead of using the
 * base option facade.
 */
using System;
using Shared.Sql.Connection;

namespace Dorlavex.Database.Options
{
	public class DatabaseLatestRealTimeSequenceFacade : IDatabaseOptionFacade<int?>
	{
		public DatabaseLatestRealTimeSequenceFacade(int realTimeItemID, IWrappedDBConnection connectionToDatabase)
		{
			RealTimeItemID = realTimeItemID;
			ConnectionToDatabase = connectionToDatabase ?? throw new ArgumentNullException(nameof(connectionToDatabase));
		}

		private IWrappedDBConnection ConnectionToDatabase { get; }
    private string LatestRealTimeSequenceNumberOptionKey => $"LatestRealTimeSequenceNumber_{RealTimeItemID}";
		private int RealTimeItemID { get; }
		#region Single Value manipulation methods
		public void DeleteValue()
		{
			ConnectionToDatabase.ExecuteSqlCommand(
				"DELETE [Options] WHERE [ID] = @id",
				new System.Data.SqlClient.SqlParameter("id", LatestRealTimeSequenceNumberOptionKey));
		}

		/// <summary>
		/// try_convert turns stored text that isn't an integer into NULL. That NULL, or a missing
		/// row, comes back as null through the int? cast.
		/// </summary>
		public int? GetValue()
		{
			var scalarResult = ConnectionToDatabase.ExecuteScalar(
				"select try_convert(int, [Value]) from [Options] WITH (TABLOCK) where [ID] = @id",
				null,
				null,
				new System.Data.SqlClient.SqlParameter("id", LatestRealTimeSequenceNumberOptionKey));
			var databaseOption = scalarResult as int?;
			return databaseOption;
		}

		/// <summary>
		/// Null is stored as 0. Once the row exists it only moves upward: with 5 stored, 3 changes
		/// nothing and 9 stores 9, and non-integer text is overwritten. The existence check and the
		/// write are separate statements.
		/// </summary>
		public void SetValue(int? value)
		{
			var safeValue = value ?? 0;
			var optionExists = ConnectionToDatabase.Boolean(
				"select convert(bit, count(*)) from [Options] where [ID] = @id",
				new System.Data.SqlClient.SqlParameter("id", LatestRealTimeSequenceNumberOptionKey));

			var sql = @"update [Options] set [Value] = @highestSequenceForAcceptedData where ID = @id and (try_convert(int, [Value]) < @highestSequenceForAcceptedData or try_convert(int, [Value]) is null)";
			if (!optionExists)
				sql = @"insert into [Options] ([ID], [Value]) values (@id, @highestSequenceForAcceptedData)";

			ConnectionToDatabase.ExecuteSqlCommand(sql,
				new System.Data.SqlClient.SqlParameter("id", LatestRealTimeSequenceNumberOptionKey),
				new System.Data.SqlClient.SqlParameter("highestSequenceForAcceptedData", safeValue));
		}

		#endregion
	}
}
