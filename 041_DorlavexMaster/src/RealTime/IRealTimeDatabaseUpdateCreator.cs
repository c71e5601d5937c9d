/*
 * Two factories for one database update: Create takes a PendingUpdateDatabase, while
 * CreateForBuildingDatabase takes a target database name and an IDatabaseBuilder instead.
 */
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.Master.Helpers.DatabaseBuild;

namespace Dorlavex.Master.RealTime
{
    /// <summary>
    /// Creates the update of one database with newly accepted real-time data.
    /// </summary>
    internal interface IRealTimeDatabaseUpdateCreator
    {
        IRealTimeDatabaseUpdate Create(int itemID, int latestSequenceForAcceptedData, PendingUpdateDatabase pendingUpdateDatabase, IBuiltDatabase builtDatabase, IStreamDataBuildContext streamDataBuildContext);

        /// <summary>
        /// Both methods share itemID, the built database and the stream-data build context, so
        /// callers pass those the same way.
        /// </summary>
        IRealTimeDatabaseUpdate CreateForBuildingDatabase(int itemID, int latestSequence, string targetDatabaseName, IDatabaseBuilder databaseBuilder, IBuiltDatabase builtDatabase, IStreamDataBuildContext streamDataBuildContext);
    }
}
