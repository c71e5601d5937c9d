/*
 * Gives build steps one dedicated connection to a single built database and runs the stream
 * bookkeeping SQL over it. CreateStream inserts a [Streams] row and stores the new identity in
 * stream.BuildID. Every delete, fill and update method then keys its statements on that BuildID,
 * so it must be set before they are called. The fill and sort-order methods batch one statement
 * per item into a single script sent in one call. This object owns the connection and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dorlavex.Database.Options;
using Dorlavex.Master.Helpers.DatabaseBuild.Steps;
using Dorlavex.Master.Models.Project;
using Shared.Sql.Connection;

namespace Dorlavex.Master.BuiltDatabase
{
    internal class BuiltDatabase : IBuiltDatabase
    {
        /// <summary>
        /// The factory is called once, here, with the database name, and the connection it returns
        /// is kept for the object's lifetime.
        /// </summary>
        public BuiltDatabase(string databaseName, Func<string, IWrappedDBConnection> newDedicatedConnectionFactory)
        {
            if (newDedicatedConnectionFactory == null)
            {
                throw new ArgumentNullException(nameof(newDedicatedConnectionFactory));
            }

            DedicatedDBConnection = newDedicatedConnectionFactory.Invoke(databaseName);
        }

        public IWrappedDBConnection DedicatedDBConnection { get; }

        /// <summary>
        /// Each read builds a new facade, but every one of them shares DedicatedDBConnection rather
        /// than opening its own.
        /// </summary>
        public IDatabaseOptionFacade<DateTime?> PostBuildModifiedOn => new DatabasePostBuildModifiedOnFacade(DedicatedDBConnection);

        public IDatabaseOptionFacade<Project> ProjectVersion => new DatabaseProjectVersionFacade(DedicatedDBConnection);

        public void CreateStream(Stream stream)
        {
            // The insert and the identity read go in one batch, so @@identity is read in the same
            // session as the insert; convert(int, ...) is needed because @@identity is numeric.
            var streamID = DedicatedDBConnection.Integer(
                "insert into [Streams] (Name, IsBalance, SortOrder) values (@Name, @IsBalance, @SortOrder); select convert(int, @@identity);",
                new SqlParameter("@Name", stream.Title),
                new SqlParameter("@IsBalance", stream.IsBalance),
                new SqlParameter("@SortOrder", stream.Position));

            // The delete, fill and update methods all find this stream's rows through this value.
            stream.BuildID = streamID;
        }

        public void DeleteQuantaBEntries(Stream stream)
        {
            var parameters = new List<SqlParameter>
            {
                new("@streamID", stream.BuildID)
            };

            // This table's column is [StreamsID], unlike the [StreamID] used by the two link
            // tables.
            DedicatedDBConnection.ExecuteSqlCommand("DELETE [QuantaB] WHERE [StreamsID] = @streamID", parameters.ToArray());
        }

        public void DeleteStreamDimensionEntries(Stream stream)
        {
            var parameters = new List<SqlParameter>
            {
                new("@streamID", stream.BuildID)
            };

            DedicatedDBConnection.ExecuteSqlCommand("DELETE [StreamDimension] WHERE [StreamID] = @streamID", parameters.ToArray());
        }

        public void DeleteStreamEntry(Stream stream)
        {
            var parameters = new List<SqlParameter>
            {
                new("@streamID", stream.BuildID)
            };

            DedicatedDBConnection.ExecuteSqlCommand("DELETE [Streams] WHERE [ID] = @streamID", parameters.ToArray());
        }

        public void DeleteStreamMeasureEntries(Stream stream)
        {
            var parameters = new List<SqlParameter>
            {
                new("@streamID", stream.BuildID)
            };

            DedicatedDBConnection.ExecuteSqlCommand("DELETE [StreamMeasure] WHERE [StreamID] = @streamID", parameters.ToArray());
        }

        public void Dispose()
        {
            DedicatedDBConnection?.Dispose();
        }

        public void FillStreamDimensionEntries(Stream stream, IEnumerable<Dimension> dimensions)
        {
            var script = string.Empty;
            var parameters = new List<SqlParameter>
            {
                new("@streamID", stream.BuildID)
            };

            foreach (var dimension in dimensions)
            {
                // Parameter names carry the dimension's BuildID so one batch can hold a row per
                // dimension: BuildID 7 gives @dimensionID7 and @isMapped7, while every row shares
                // @streamID.
                script += $"insert into [StreamDimension] (StreamID, DimensionID, IsMapped) values (@streamID, @dimensionID{dimension.BuildID}, @isMapped{dimension.BuildID}); ";
                parameters.Add(new SqlParameter($"@dimensionID{dimension.BuildID}", dimension.BuildID));
                parameters.Add(new SqlParameter($"@isMapped{dimension.BuildID}", StreamDimensionStep.IsDimensionMapped(stream.DataItems, dimension)));
            }

            // With no dimensions the script stays empty and no command is sent.
            if (!string.IsNullOrWhiteSpace(script))
            {
                DedicatedDBConnection.ExecuteSqlCommand(script, parameters.ToArray());
            }
        }

        public void FillStreamMeasureEntries(Stream stream, IEnumerable<Measure> measures)
        {
            var script = string.Empty;
            var parameters = new List<SqlParameter>
            {
                new("@streamID", stream.BuildID)
            };

            // Scalar measures get no [StreamMeasure] row.
            foreach (var measure in measures.Where(measure => !measure.IsScalar))
            {
                // The row stores the [Functions] ID found by GlobalID, not a measure BuildID, so
                // each measure costs one lookup query before the batch runs.
                var measureID = this.GetMeasureFunctionID(measure);

                // Names are suffixed with that function ID, so ID 12 gives @measureID12 and
                // @isMapped12.
                script += $"insert into [StreamMeasure] (StreamID, MeasureID, IsMapped) values (@streamID, @measureID{measureID}, @isMapped{measureID}); ";
                parameters.Add(new SqlParameter($"@measureID{measureID}", measureID));
                parameters.Add(new SqlParameter($"@isMapped{measureID}", StreamMeasureStep.IsMeasureMapped(stream.DataItems, measure)));
            }

            if (!string.IsNullOrWhiteSpace(script))
            {
                DedicatedDBConnection.ExecuteSqlCommand(script, parameters.ToArray());
            }
        }

        public IDatabaseOptionFacade<int?> LatestRealTimeSequence(int itemID)
        {
            return new DatabaseLatestRealTimeSequenceFacade(itemID, DedicatedDBConnection);
        }

        public void UpdateStreamName(Stream stream)
        {
            DedicatedDBConnection.ExecuteSqlCommand(
                "UPDATE [Streams] SET [Name] = @name WHERE [ID] = @streamID",
                new SqlParameter("@name", stream.Title),
                new SqlParameter("@streamID", stream.BuildID));
        }

        public void UpdateStreamsSortOrder(IEnumerable<Stream> streams)
        {
            var script = string.Empty;
            var parameters = new List<SqlParameter>();

            foreach (var stream in streams)
            {
                var buildID = stream.BuildID;

                // There is no shared @streamID here; each stream adds its own pair, so BuildID 3
                // with Position 5 becomes SET [SortOrder] = 5 WHERE [ID] = 3.
                script += $"UPDATE [Streams] SET [SortOrder] = @sortOrder{buildID} WHERE [ID] = @buildID{buildID}; ";
                parameters.Add(new SqlParameter($"@sortOrder{buildID}", stream.Position));
                parameters.Add(new SqlParameter($"@buildID{buildID}", buildID));
            }

            if (!string.IsNullOrWhiteSpace(script))
            {
                DedicatedDBConnection.ExecuteSqlCommand(script, parameters.ToArray());
            }
        }

        private int GetMeasureFunctionID(Measure measure)
        {
            var parameters = new List<SqlParameter>
            {
                new("@globalID", measure.GlobalID)
            };

            return DedicatedDBConnection.Integer($"SELECT ID FROM [Functions] WHERE [GlobalID] = @globalID; ", parameters.ToArray());
        }
    }
}
