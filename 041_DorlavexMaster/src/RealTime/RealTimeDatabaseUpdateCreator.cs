/*
 * Builds IRealTimeDatabaseUpdate instances, either from a PendingUpdateDatabase found earlier or
 * from a database that is still being built.
 */
using System.Linq;
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.Master.Helpers.DatabaseBuild;

namespace Dorlavex.Master.RealTime
{
    internal class RealTimeDatabaseUpdateCreator : IRealTimeDatabaseUpdateCreator
    {
        public IRealTimeDatabaseUpdate Create(int itemID, int latestSequenceForAcceptedData, PendingUpdateDatabase pendingUpdateDatabase, IBuiltDatabase builtDatabase, IStreamDataBuildContext streamDataBuildContext)
        {
            return new RealTimeDatabaseUpdate(itemID, latestSequenceForAcceptedData, pendingUpdateDatabase, builtDatabase, streamDataBuildContext);
        }

        public IRealTimeDatabaseUpdate CreateForBuildingDatabase(int itemID, int latestSequence, string targetDatabaseName, IDatabaseBuilder databaseBuilder, IBuiltDatabase builtDatabase, IStreamDataBuildContext streamDataBuildContext)
        {
            // For a database under construction, the name, title, finance flag and project come
            // from the builder. Only streams whose data items include itemID are passed. If that
            // list is empty, Execute maps no stream data but can still record the sequence.
            var pendingUpdateDatabase = new PendingUpdateDatabase(
                targetDatabaseName,
                databaseBuilder.DatabaseTitle,
                databaseBuilder.IsFinanceDatabase,
                databaseBuilder.Project,
                databaseBuilder.Project.Streams.Where(s => s.DataItems.Select(d => d.id).Contains(itemID)));
            return Create(itemID, latestSequence, pendingUpdateDatabase, builtDatabase, streamDataBuildContext);
        }
    }
}
