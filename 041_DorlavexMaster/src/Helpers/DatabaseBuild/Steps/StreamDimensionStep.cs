/*
 * Fills [StreamDimension] with one row for each pair of project stream and project dimension,
 * using their BuildIDs. IsMapped is true when any of the stream's data items has a Dimension
 * mapping whose LinkID is the dimension's ID or its parent's ID. Because BuildIDs are used, the
 * stream and dimension metadata steps must have stored them before this step runs.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models.Project;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal class StreamDimensionStep(IDatabaseBuilder databaseBuilder, IBuildLogger? logs = null, Action? checkAndThrowToCancel = null) : AbstractBuildStep(databaseBuilder, logs, checkAndThrowToCancel)
    {
        #region Public Methods

        /// <summary>
        /// Example: for a dimension with ID 5 whose parent has ID 2, a Dimension mapping with
        /// LinkID 2 or 5 counts as mapped. A stream with no data items gives false.
        /// </summary>
        public static bool IsDimensionMapped(List<DataItems> streamDataItems, Dimension dimension)
        {
            return streamDataItems.Any(d => d.mappings.Exists(m => m.Type == "Dimension" && (m.LinkID == dimension.ID || m.LinkID == dimension.ParentDimension?.ID)));
        }

        #endregion Public Methods

        #region Protected Methods

        protected override void ExecuteStepImplementation()
        {
            foreach (var stream in this.DatabaseBuilder.Project.Streams)
            {
                PopulateMappedDimensions(stream);
            }
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Runs once per stream. A failure records the stream's title in the summary and rethrows,
        /// which stops the remaining streams.
        /// </summary>
        private void PopulateMappedDimensions(Stream stream)
        {
            try
            {
                var wrappedConnection = DatabaseBuilder.BuildDbConnection;

                foreach (var dimension in DatabaseBuilder.Project.Dimensions)
                {
                    wrappedConnection.ExecuteSqlCommand("insert into [StreamDimension] (StreamID, DimensionID, IsMapped) values (@streamID, @dimensionID, @isMapped);",
                                                        new SqlParameter("@streamID", stream.BuildID),
                                                        new SqlParameter("@dimensionID", dimension.BuildID),
                                                        new SqlParameter("@isMapped", IsDimensionMapped(stream.DataItems, dimension)));
                }
            }
            catch (Exception ex)
            {
                this.StepSummaryLog = new LogEntry("ERROR", "Error populating the StreamDimension table.", stream.Title, null, ex);
                throw;
            }
        }

        #endregion Private Methods
    }
}
