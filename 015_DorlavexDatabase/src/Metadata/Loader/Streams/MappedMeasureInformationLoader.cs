using System.Collections.Generic;
using System.Data;
using System.Linq;
using Shared.Sql.Connection;

namespace Dorlavex.Database.Metadata.Loader.Streams
{
    /// <summary>
    /// Fills each stream's Measures from the StreamMeasure table (one row per stream and
    /// non-scalar measure); if that fails every measure counts as mapped to every stream.
    /// </summary>
    internal class MappedMeasureInformationLoader
    {
        private const string MappedInfoSql = "SELECT StreamID, MeasureID, IsMapped FROM [StreamMeasure]";

        private IWrappedDBConnection DatabaseConnection { get; }
        private IReadOnlyCollection<Measure> Measures { get; }

        /// <summary>
        /// Only the dimension map is shared between Balance Sheet and Trial Balance, so the
        /// finance flag makes no difference to measures.
        /// </summary>
        public MappedMeasureInformationLoader(IWrappedDBConnection databaseConnection, IReadOnlyCollection<Measure> measures, bool isFinanceDatabase)
        {
            DatabaseConnection = databaseConnection;
            Measures = measures;
        }

        public void LoadForStreams(List<Stream> streams)
        {
            new FailSafeMetadataLoader<List<Stream>, DataRowCollection>(
                streams,
                () => DatabaseConnection.DataTable(MappedInfoSql).Rows,
                (streamsToUpdate, rows) =>
                {
                    var streamMeasures = new Dictionary<int, IDictionary<int, Stream.RelatedInformation>>();
                    foreach (var stream in streamsToUpdate)
                    {
                        stream.Measures = new Dictionary<int, Stream.RelatedInformation>();
                        streamMeasures.Add(stream.ID, stream.Measures);
                    }

                    foreach (DataRow dataRow in rows)
                    {
                        var streamID = (int)dataRow["StreamID"];
                        var measureID = (int)dataRow["MeasureID"];
                        var isMapped = (bool)dataRow["IsMapped"];

                        streamMeasures[streamID].Add(measureID, new Stream.RelatedInformation { IsMapped = isMapped });
                    }
                },
                (streamsToUpdate) =>
                {
                    var allMeasuresMapped = Measures.ToDictionary(measure => measure.ID, measure => new Stream.RelatedInformation { IsMapped = true });
                    foreach (var stream in streamsToUpdate)
                    {
                        stream.Measures = allMeasuresMapped;
                    }
                }
            ).TryLoadMetadataInformation();
        }
    }
}
