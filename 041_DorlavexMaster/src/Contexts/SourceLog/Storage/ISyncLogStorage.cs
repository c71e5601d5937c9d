/*
 * Stores a source log's entries under a partial storage key, retrieves a file by key as
 * SyncLogFileData, and purges all stored files.
 */
using Dorlavex.Sync.Entities;

namespace Dorlavex.Master.Contexts.SourceLog.Storage;

public interface ISyncLogStorage
{
    void StoreSyncLogFile(EFSourceLog sourceLog, string entries, string partialStorageKey);
    SyncLogFileData RetrieveSyncLogFile(string syncLogFileKey);
    void PurgeAllSyncLogFiles();
}
