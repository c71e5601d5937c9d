/*
 * Inserts one [Streams] row per project stream, in Position order, and writes each new row's
 * identity back to stream.BuildID so later steps can refer to that row. A failure records an ERROR
 * naming the stream being inserted and rethrows.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    [ExcludeFromCodeCoverage]
    internal class StreamMetadataStep : AbstractBuildStep
    {
        public StreamMetadataStep(
            IDatabaseBuilder databaseBuilder,
            IBuildLogger logs = null,
            Action checkAndThrowToCancel = null)
            : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        protected override void ExecuteStepImplementation()
        {
            var streamTitleForErrorReporting = default(string);
            try {
                var streams = DatabaseBuilder.Project.Streams.OrderBy(x => x.Position);

                foreach (var stream in streams)
                {
                    // Declared outside the try so the catch can name the stream that failed; it
                    // stays null if the failure happens before the first stream.
                    streamTitleForErrorReporting = stream.Title;

                    // A null GlobalID is sent as DBNull so the column receives SQL NULL.
                    stream.BuildID = DatabaseBuilder.BuildDbConnection.Integer(insertIntoStreamsSql,
                        new SqlParameter("@globalId", stream.GlobalID ?? (object)DBNull.Value),
                        new SqlParameter("@Name", stream.Title),
                        new SqlParameter("@IsBalance", stream.IsBalance),
                        new SqlParameter("@SortOrder", stream.Position));
                }
            }
            catch (Exception ex) {
                StepSummaryLog = new LogEntry("ERROR", "Error loading stream metadata.", streamTitleForErrorReporting, exception: ex);
                throw;
            }
        }

        private static readonly string insertIntoStreamsSql = "insert into [Streams] (GlobalID, Name, IsBalance, SortOrder) values (@globalId, @Name, @IsBalance, @SortOrder); select convert(int, @@identity);";
    }
}
