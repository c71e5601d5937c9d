/*
 * Finds the folder for sync files on an on-premise install and makes sure it exists. The path
 * comes from the Sync_Files_Location system setting, or "Sync" under the application's base
 * directory when that setting is blank, and environment variables in it are expanded.
 */
using Dorlavex.Master.App;
using Dorlavex.Master.Repositories;
using Shared.Helpers.FileSystem;
using System;
using System.IO;

namespace Dorlavex.App
{
    /// <inheritdoc />
    public class OnPremiseSyncFilesLocationProvider : ISyncFilesLocationProvider
    {
        public OnPremiseSyncFilesLocationProvider(ISystemSettingRepository systemSettingRepository, IDirectoryCreator directoryCreator)
        {
            SystemSettingRepository = systemSettingRepository;
            DirectoryCreator = directoryCreator;
        }

        private IDirectoryCreator DirectoryCreator { get; }
        private ISystemSettingRepository SystemSettingRepository { get; }

        public string GetSyncFilesLocation()
        {
            var syncFilesLocationPath = SystemSettingRepository.Sync_Files_Location;

            // Null, empty or whitespace-only settings all fall back to the default folder.
            if (string.IsNullOrWhiteSpace(syncFilesLocationPath))
            {
                syncFilesLocationPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sync");
            }

            // Expansion runs after the fallback. A setting of "%ProgramData%\Sync" becomes the
            // expanded absolute path; unknown variables are left as written.
            var expandedSyncFilesLocationPath = Environment.ExpandEnvironmentVariables(syncFilesLocationPath);

            // Runs on every call, so the returned folder is created again if it was deleted.
            DirectoryCreator.Create(expandedSyncFilesLocationPath);

            return expandedSyncFilesLocationPath;
        }
    }
}
