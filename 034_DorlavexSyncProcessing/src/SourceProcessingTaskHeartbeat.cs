using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Sync.DataLoad.Logging;
using Dorlavex.Sync.Entities;
using Shared.DateTimeProvider;
using Shared.Sql.Connection;
using System;
using System.Data.SqlClient;

namespace Dorlavex.Sync.Processing
{
    /// <summary>
    /// Keeps LastHeartbeat current for one source processing task row.
    /// </summary>
    public class SourceProcessingTaskHeartbeat : AbstractProcessingTaskHeartbeat
    {
        //The name of the column storing the time the source was last heartbeated to be processing. Should match the column name on the target Entity Framework entity (EFSourceProcessingTask).
        public const string HeartbeatColumnName = "LastHeartbeat";

        //The name of the column storing the records ID. Should match the column name on the target Entity Framework entity (EFSourceProcessingTask).
        public const string IDColumnName = "ID";

        public SourceProcessingTaskHeartbeat(IIsolatedReadCommittedSyncSqlConnectionFactory syncConnectionFactory, long taskID, IDateTimeProvider dateTimeProvider, TimeSpan interval) :
            base(syncConnectionFactory, dateTimeProvider, interval)
        {
            TaskID = taskID;
        }

        private long TaskID { get; }

        protected override int UpdateHeartbeat(DateTime timestamp)
        {
            using (var syncSqlConnection = SyncConnectionFactory.CreateSqlConnection())
            {
                // Returns the rows affected, 0 if the task row no longer exists; values are passed
                // as parameters, column names come from the constants.
                return syncSqlConnection.ExecuteSqlCommand($"UPDATE [sync].[SourceProcessingTask] SET [{HeartbeatColumnName}] = @Timestamp WHERE [{IDColumnName}] = @ID;",
                    new SqlParameter("@Timestamp", timestamp),
                    new SqlParameter("@ID", TaskID));
            }
        }
    }
}
