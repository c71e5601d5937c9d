/*
 * Contract for sync configuration file storage: store returns a key that retrieve accepts, and
 * purge removes all files.
 */
using System.IO;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Master.Contexts.SyncSource.Storage
{
	public interface ISourceStorage
	{
		string StoreSyncConfigFile(EFSource source, string fileName, Stream stream);
		SyncConfigFileData RetrieveSyncConfigFile(string syncConfigFileKey);
		void PurgeAllSyncConfigFiles();
	}
}
