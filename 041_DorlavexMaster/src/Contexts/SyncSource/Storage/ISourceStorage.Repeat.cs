/*
 * Contract for storing, retrieving and purging a source's sync configuration files; store returns
 * the key used for retrieval.
 */
using Dorlavex.Sync.Entities;
using System.IO;

namespace Dorlavex.Master.Contexts.SyncSource.Storage
{
    public interface ISourceStorage
    {
        string StoreSyncConfigFile(EFSource source, string fileName, Stream stream);

        void PurgeAllSyncConfigFiles();

        SyncConfigFileData RetrieveSyncConfigFile(string syncConfigFileKey);
    }
}
