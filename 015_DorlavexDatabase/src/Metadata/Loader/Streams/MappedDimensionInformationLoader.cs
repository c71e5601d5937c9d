/*
 * Fills each stream's Dimensions map with the dimensions mapped to it, read from the
 * StreamDimension table. When that read or its processing fails, every known dimension is marked
 * as mapped instead. In finance databases the Trial Balance stream then shares the Balance Sheet
 * stream's map.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Shared.Sql.Connection;

namespace Dorlavex.Database.Metadata.Loader.Streams
{
    internal class MappedDimensionInformationLoader
    {
        private const string MappedInfoSql = "SELECT StreamID, DimensionID, IsMapped FROM [StreamDimension]";

        private IWrappedDBConnection DatabaseConnection { get; }
        private IReadOnlyCollection<Dimension> Dimensions { get; }
        private bool IsFinanceDatabase { get; }

        public MappedDimensionInformationLoader(IWrappedDBConnection databaseConnection, IReadOnlyCollection<Dimension> dimensions, bool isFinanceDatabase)
        {
            DatabaseConnection = databaseConnection;
            Dimensions = dimensions;
            IsFinanceDatabase = isFinanceDatabase;
        }

        public void LoadForStreams(List<Stream> streams)
        {
            SetMappedDimensionsForStream(streams);
            FixFinancialStatementsStreams(streams);
        }

        private void FixFinancialStatementsStreams(IReadOnlyCollection<Stream> streams)
        {
            if (IsFinanceDatabase)
            {
                // SingleOrDefault throws when more than one stream has the name; the step is
                // skipped when either stream is absent.
                var balanceSheet = streams.SingleOrDefault(stream => stream.Name == "Balance Sheet");
                if (balanceSheet != null)
                {
                    var trialBalance = streams.SingleOrDefault(stream => stream.Name == "Trial Balance");
                    if (trialBalance != null)
                    {
                        // Assigns the same dictionary instance, so later changes to one stream's
                        // map show in the other.
                        trialBalance.Dimensions = balanceSheet.Dimensions;
                    }
                }
            }
        }

        private void SetMappedDimensionsForStream(List<Stream> streams)
        {
            new FailSafeMetadataLoader<List<Stream>, DataRowCollection>(
                streams,
                () => DatabaseConnection.DataTable(MappedInfoSql).Rows,
                (streamsToUpdate, rows) =>
                {
                    // Indexes each stream's fresh map by stream ID; a duplicate stream ID makes
                    // Add throw, which sends control to the fallback.
                    var streamDimensions = new Dictionary<int, IDictionary<int, Stream.RelatedInformation>>();
                    foreach (var stream in streamsToUpdate)
                    {
                        stream.Dimensions = new Dictionary<int, Stream.RelatedInformation>();
                        streamDimensions.Add(stream.ID, stream.Dimensions);
                    }

                    foreach (DataRow dataRow in rows)
                    {
                        var streamID = (int)dataRow["StreamID"];
                        var dimensionID = (int)dataRow["DimensionID"];
                        var isMapped = (bool)dataRow["IsMapped"];

                        // A row for a stream not in the list, or a repeated stream and dimension
                        // pair, throws and triggers the fallback. The fallback replaces every map,
                        // including ones already filled.
                        streamDimensions[streamID].Add(dimensionID, new Stream.RelatedInformation { IsMapped = isMapped });
                    }
                },
                (streamsToUpdate) =>
                {
                    // One dictionary is built and given to every stream, so all streams share the
                    // same instance.
                    var allDimensionsMapped = Dimensions.ToDictionary(dimension => dimension.ID, dimension => new Stream.RelatedInformation { IsMapped = true });
                    foreach (var stream in streams)
                    {
                        stream.Dimensions = allDimensionsMapped;
                    }
                }
            ).TryLoadMetadataInformation();
        }
    }
}
