/*
 * Completes a build request without building anything. Execute marks the build as started and
 * ended, adds a Verified entry to the master build log, and replaces the live database's Log table
 * with three fixed verification entries. It then returns a Verified result with statistics
 * calculated over the live database. Both log steps read the times set by StartAndEndBuild, so
 * that call must come first.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Shared.Sql;
using Shared.Sql.Connection;
using Shared.Time;

namespace Dorlavex.Master.Services.DatabaseBuild
{
    class VerifyOnlyDatabaseBuilder : DatabaseBuilderBase
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public VerifyOnlyDatabaseBuilder(DatabaseBuildRequest databaseBuildRequest, IClock clock) : base(databaseBuildRequest, clock)
        {
        }

        public override DatabaseBuildResult Execute()
        {
            // Must precede the log steps: they read StartTime and EndTime with GetValueOrDefault
            // and would otherwise record default times.
            Timings.StartAndEndBuild();

            AddSkippedBuildToMasterBuildLogs();
            AddSkippedBuildToLiveDatabaseLogs();

            var result = new DatabaseBuildResult(Timings, new DatabaseBuildTrace()) {
                Status = BuildStatus.Verified
            };
            
            // Opens a fresh connection for statistics; the log writes used their own connection,
            // which was already disposed.
            using (var sqlConnection = BuildRequest.AnyDbConnectionFactory.CreateSqlConnection(BuildRequest.LiveDatabaseName)) {
                result.Statistics = CalculateBuildStatistics(sqlConnection);
            }

            return result;
        }

        void AddSkippedBuildToLiveDatabaseLogs()
        {
            using (var sqlConnection = BuildRequest.AnyDbConnectionFactory.CreateSqlConnection(BuildRequest.LiveDatabaseName))
            {
                // A failed clear only logs a warning, and the three entries are still appended, so
                // older rows can remain alongside them.
                TryClearLogs(sqlConnection);

                var startOfBuild = Timings.StartTime.GetValueOrDefault();
                
                // All three entries carry the build start time in UTC and are written in this
                // order.
                AppendLogs(sqlConnection, new LogEntry("BUILD", DatabaseContext.VERIFICATION, "Beginning database verification...", startOfBuild.UtcDateTime),
                    new LogEntry("BUILD", DatabaseContext.VERIFICATION, "Database up to date.", startOfBuild.UtcDateTime),
                    new LogEntry("BUILD", "Complete", "Database verification completed", startOfBuild.UtcDateTime)
                );
            }
        }

        bool TryClearLogs(IWrappedSqlConnection sqlConnection)
        {
            try
            {
                // Deletes every row of the Log table.
                sqlConnection.ExecuteSqlCommand("delete from [Log]");
            }
            catch (SqlExecutionException exception)
            {
                Logger.Warn(exception, "Could not clear logs inside database " + BuildRequest.Database.Title);
                return false;
            }

            return true;
        }

        void AppendLogs(IWrappedSqlConnection sqlConnection, params LogEntry[] logEntries)
        {
            // One Logger over this connection writes the entries in the order they were passed.
            var logger = new Logger(new BuildLogDestination(sqlConnection));

            foreach (var log in logEntries)
            {
                logger.Log(log);
            }
        }

        void AddSkippedBuildToMasterBuildLogs()
        {
            ILogBuildContext logBuildContext = BuildRequest.LogBuildContext;
            
            // The start and end times come from the same Timings as the live database log, and
            // DatabaseID and VersionID come from the base class.
            var logBuild = new LogBuild {
                Database = BuildRequest.Database.Title,
                DatabaseID = DatabaseID,
                VersionID = VersionID,
                StartTime = Timings.StartTime.GetValueOrDefault().UtcDateTime,
                EndTime = Timings.EndTime.GetValueOrDefault().UtcDateTime,
                Status = LogBuildStatus.Verified.ToString()
            };
            
            logBuildContext.Add(logBuild);
        }
    }
}
