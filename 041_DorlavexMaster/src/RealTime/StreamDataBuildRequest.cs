using Shared.Sql.Connection;

namespace Dorlavex.Master.RealTime;

class StreamDataBuildRequest
{
    /// <summary>
    /// This is 0 if the database is empty.
    /// </summary>
    public int LatestSequenceNumberCurrentlyStoredInDatabase { get; set; }

    /// <summary>
    /// Row number of the newest staging row to bring into the database.
    /// </summary>
    public int LatestSequenceNumberForNewData { get; set; }

    public IWrappedDBConnection TargetDatabaseConnectionWithTransaction { get; set; }
}
