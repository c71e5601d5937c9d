/*
 * Fills TransactionCount, MinDate and MaxDate on [Streams] from the loaded transaction rows, then
 * records the first stream's MaxDate on the builder and, when asked, marks sparse streams as
 * suppressed. With budget data the figures combine [Quanta] and [QuantaB]; otherwise only [Quanta]
 * is read. Failures inside the step are logged as WARNING entries and not rethrown, so they do not
 * stop the build.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    [ExcludeFromCodeCoverage]
    internal class StreamStatisticsGenerationStep : AbstractBuildStep
    {
        public StreamStatisticsGenerationStep(
            IDatabaseBuilder databaseBuilder,
            // optional parameters
            IBuildLogger logs = null,
            Action checkAndThrowToCancel = null) : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        /// <summary>
        /// Counts and date ranges are computed per table, stacked with UNION ALL and re-aggregated
        /// per stream: 10 [Quanta] rows plus 5 [QuantaB] rows give TransactionCount 15, with
        /// MinDate the earlier of the two minimums and MaxDate the later maximum. UNION ALL keeps
        /// both rows when the two tables give identical figures, where UNION would merge them into
        /// one.
        /// </summary>
        internal static string GetStreamStatisticsForQuantaAndQuantaBGenerationSQL() => @"
UPDATE
    [Streams]
SET
    TransactionCount = q.TransactionCount,
    MinDate = q.MinDate,
    MaxDate = q.MaxDate
FROM
    (
        SELECT
            StreamsID,
            SUM(TransactionCount) AS TransactionCount,
            MIN(MinDate) AS MinDate,
            MAX(MaxDate) AS MaxDate
        FROM
        (
                SELECT
                    StreamsID,
                    COUNT(*) AS TransactionCount,
                    MIN(Moment) AS MinDate,
                    MAX(Moment) AS MaxDate
                FROM
                    dbo.[Quanta]
                GROUP BY
                    StreamsID
                UNION
                ALL
                SELECT
                    StreamsID,
                    COUNT(*) AS TransactionCount,
                    MIN(Moment) AS MinDate,
                    MAX(Moment) AS MaxDate
                FROM
                    dbo.[QuantaB]
                GROUP BY
                    StreamsID
            ) t
        GROUP BY
            StreamsID
    ) q
WHERE
    q.StreamsID = Streams.ID";

        protected override void ExecuteStepImplementation()
        {
            try
            {
                if (DatabaseBuilder.Project.HasBudgetData)
                {
                    RunSQL(GetStreamStatisticsForQuantaAndQuantaBGenerationSQL());
                }
                else
                {
                    RunSQL(GetStreamStatisticsForQuantaGenerationSQL());
                }

                SetFirstStreamMaxDate();

                // Suppression is skipped for finance databases even when the project asks for it.
                if (DatabaseBuilder.Project.SuppressEmptyDimensionsAndStreams && !DatabaseBuilder.IsFinanceDatabase)
                {
                    SetSuppressedStreams();
                }
            }
            catch (Exception ex)
            {
                // A failure in the statistics SQL also skips the first-stream date and the
                // suppression, since both calls follow it in the same try.
                DefaultLogs.Log(new LogEntry("WARNING", "Stream", "Failed to generate statistics for streams", exception: ex), true);
            }
        }

        /// <summary>
        /// The inner join updates only streams that have at least one [Quanta] row; other streams
        /// keep their existing TransactionCount, MinDate and MaxDate.
        /// </summary>
        private static string GetStreamStatisticsForQuantaGenerationSQL() => @"
                    UPDATE s
                    SET TransactionCount = q.TransactionCount,
                      MinDate = q.MinDate,
                      MaxDate = q.MaxDate
                    FROM [Streams] s
                    JOIN
                    (SELECT StreamsID,
                      COUNT(*) AS TransactionCount,
                      min(Moment) AS MinDate,
                      max(Moment) AS MaxDate
                    FROM dbo.[Quanta]
                    GROUP BY StreamsID) q
                      ON s.ID = q.StreamsID
        ";

        /// <summary>
        /// Statistics queries run with the builder's cancellation token and SQL command timeout.
        /// </summary>
        private void RunSQL(string sql)
        {
            DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand(sql,
                DatabaseBuilder.GetCancellationToken(),
                DatabaseBuilder.SqlCommandTimeoutTimeSpan);
        }

        private void SetFirstStreamMaxDate()
        {
            try
            {
                // Reads only the [Streams] row whose ID is 1; a failure is logged and leaves
                // FirstStreamMaxDate unchanged.
                DatabaseBuilder.FirstStreamMaxDate = DatabaseBuilder.BuildDbConnection.NullableDateTime("SELECT maxdate FROM [dbo].[Streams] WHERE ID = 1");
            }
            catch (Exception ex)
            {
                DefaultLogs.Log(new LogEntry("WARNING", "Stream", "Failed to generate first stream max date", exception: ex), true);
            }
        }

        private void SetSuppressedStreams()
        {
            try
            {
                new StreamSuppressionStep(DatabaseBuilder.BuildDbConnection, DefaultLogs).Execute();
            }
            catch (Exception ex)
            {
                DefaultLogs.Log(new LogEntry("WARNING", "Stream", "Failed to suppress streams", exception: ex), true);
            }
        }
    }
}
