/*
 * Sends the base heartbeat loop's periodic write to one row of sync.ItemProcessingTask, setting
 * its LastHeartbeat to the supplied UTC timestamp.
 */
using System.Data.Common;
using System.Data.SqlClient;
using Dorlavex.Master.Abstractions.Connection;
using Shared.DateTimeProvider;
using Shared.Extensions;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.Processing
{
	public class ItemProcessingTaskHeartbeat:AbstractProcessingTaskHeartbeat
	{
		public const string HeartbeatColumnName = "LastHeartbeat";
		public const string IDColumnName = "ID";
		
		//Who a heartbeat is for
		private long TaskID { get; }

		public ItemProcessingTaskHeartbeat(IIsolatedReadCommittedSyncSqlConnectionFactory syncConnectionFactory, long taskID, IDateTimeProvider dateTimeProvider, System.TimeSpan interval) : base(syncConnectionFactory, dateTimeProvider, interval)
		{
			TaskID = taskID;
		}

		protected override int UpdateHeartbeat(System.DateTime timestamp)
		{
			using(var connection = SyncConnectionFactory.CreateSqlConnection())
			{
				// Only the constant column names are put into the SQL text, and the timestamp and
				// task ID go in as parameters. The base loop stops the heartbeat with an error
				// unless exactly one row is updated.
				var updatedRows = connection.ExecuteSqlCommand($"UPDATE [sync].[ItemProcessingTask] SET [{HeartbeatColumnName}] = @Timestamp WHERE [{IDColumnName}] = @ID;",
					new DbParameter[]
					{
						new SqlParameter("@Timestamp", timestamp),
						new SqlParameter("@ID", TaskID)
					}
				);

				return updatedRows;
			}
		}
	}
}
