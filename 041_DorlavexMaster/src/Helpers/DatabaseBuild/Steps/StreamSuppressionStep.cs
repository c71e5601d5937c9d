/*
 * Marks streams with at most one transaction as suppressed and reports the outcome to the build
 * log. Execute updates the flags first and then reports, so the report reflects the update; a
 * failed update is logged as a WARNING and reporting still runs.
 */
using System.Diagnostics.CodeAnalysis;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    [ExcludeFromCodeCoverage]
    internal class StreamSuppressionStep
    {
        private readonly Shared.Sql.Connection.IWrappedSqlConnection buildConnection;
        private readonly IBuildLogger logger;

        public StreamSuppressionStep(Shared.Sql.Connection.IWrappedSqlConnection buildConnection, IBuildLogger logger)
        {
            this.buildConnection = buildConnection;
            this.logger = logger;
        }
        public void Execute()
        {
            SetSuppressedStreams();
            LogSuppressedStreams();
        }

        private void LogSuppressedStreams()
        {
            // When no unsuppressed stream remains, one WARNING replaces the per-stream messages;
            // otherwise each suppressed stream gets an INFO line in SortOrder, and nothing is
            // written if no stream was suppressed.
            if (buildConnection.Integer("SELECT COUNT(*) FROM [Streams] WHERE [IsSuppressed] = 0") == 0)
            {
                logger.Log(new LogEntry("WARNING", "Stream", "All streams have been suppressed"), true);
            }
            else
            {
                foreach (System.Data.DataRow row in buildConnection.DataTable("SELECT Name FROM [Streams] WHERE [IsSuppressed] = 1 ORDER BY SortOrder").Rows)
                {
                    logger.Log(new LogEntry("INFO", "Stream", "'" + (string)row["Name"] + "' has been suppressed."), true);
                }
            }
        }

        private void SetSuppressedStreams()
        {
            try
            {
                // ISNULL treats a missing count as 0, so streams with NULL, 0 or 1 transactions
                // are flagged, while a stream with 2 is kept.
                buildConnection.ExecuteSqlCommand("UPDATE [dbo].[Streams] SET [IsSuppressed] = 1 WHERE ISNULL(TransactionCount, 0) <= 1");
            }
            catch (System.Exception ex)
            {
                logger.Log(new LogEntry("WARNING", "Stream", "Failed to update the IsSuppressed flag for all Streams", exception: ex), true);
            }
        }
    }
}
