/*
 * Fills the StreamMeasure table with one row for each pairing of a stream with a non-scalar
 * measure, flagging whether the stream's data items map to that measure. ExecuteStepImplementation
 * walks every project stream, and PopulateMappedMeasures inserts the rows for one stream, taking
 * the flag from IsMeasureMapped. It reads stream.BuildID, so streams need their build IDs
 * assigned, as StreamMetadataStep does, before this step runs.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    [ExcludeFromCodeCoverage]
    internal class StreamMeasureStep : AbstractBuildStep
    {

        public StreamMeasureStep(
            IDatabaseBuilder databaseBuilder,
            IBuildLogger logs = null,
            Action checkAndThrowToCancel = null)
            : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        /// <summary>
        /// True when any data item of the stream has a mapping whose Type is "Measure" and whose
        /// LinkID equals measure.ID; an empty list gives false.
        /// </summary>
        public static bool IsMeasureMapped(List<DataItems> streamDataItems, Measure measure)
        {
            return streamDataItems.Any(
                d => d.mappings.Exists(m => m.Type == "Measure" && m.LinkID == measure.ID));
        }

        protected override void ExecuteStepImplementation()
        {
            foreach (var stream in DatabaseBuilder.Project.Streams)
            {
                PopulateMappedMeasures(stream);
            }
        }

        private void PopulateMappedMeasures(Stream stream)
        {
            try {
                var nonScalars = DatabaseBuilder.Project.Measures.Where(measure => !measure.IsScalar).ToList();
                foreach (var measure in nonScalars)
                {

                    // The row stores measure.FunctionID as MeasureID, while the mapping flag is
                    // matched on measure.ID.
                    DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand(@"insert into [StreamMeasure] (StreamID, MeasureID, IsMapped) values (@streamID, @measureID, @isMapped);",
                        new SqlParameter("@streamID", stream.BuildID),
                        new SqlParameter("@measureID", measure.FunctionID),
                        new SqlParameter("@isMapped", IsMeasureMapped(stream.DataItems, measure)));
                }
            }
            catch (Exception ex) {
                // The failing stream's title is recorded before the exception is rethrown, which
                // ends the step.
                StepSummaryLog = new LogEntry("ERROR", "Error populating the streamMeasure table.", stream.Title, exception: ex);

                throw;
            }
        }
    }
}
