/*
 * Picks the folder for sync files and makes sure it exists: a stored system setting wins, then the
 * cloud setting joined with the subdomain, then a Sync folder under the application base
 * directory. Environment variables are expanded and the directory is created before the path is
 * returned.
 */
using Dorlavex.Cloud.Settings.Read;
using Dorlavex.Identity;
using Dorlavex.Master.App;
using Dorlavex.Master.Repositories;
using Shared.Helpers.FileSystem;
using System;
using System.IO;

namespace Dorlavex.Cloud
{
    public class CloudSyncFilesLocationProvider : ISyncFilesLocationProvider
    {
        private ICloudSyncFilesLocationSetting CloudSyncFilesLocationSetting { get; }

        private ISystemSettingRepository SystemSettingRepository { get; }

        private Subdomain Subdomain { get; }

        private IDirectoryCreator DirectoryCreator { get; }

        public CloudSyncFilesLocationProvider(
            ICloudSyncFilesLocationSetting cloudSyncFilesLocationSetting,
            ISystemSettingRepository systemSettingRepository,
            Subdomain subdomain,
            IDirectoryCreator directoryCreator)
        {
            CloudSyncFilesLocationSetting = cloudSyncFilesLocationSetting;
            SystemSettingRepository = systemSettingRepository;
            Subdomain = subdomain;
            DirectoryCreator = directoryCreator;
        }

        public string GetSyncFilesLocation()
        {
            var syncFilesLocation = SystemSettingRepository.Sync_Files_Location;

            if (string.IsNullOrWhiteSpace(syncFilesLocation))
            {
                if (!string.IsNullOrWhiteSpace(CloudSyncFilesLocationSetting.Value))
                {
                    // For a cloud setting of D:\Sync and a subdomain of alpha this yields
                    // D:\Sync\alpha, so each subdomain gets its own folder.
                    syncFilesLocation = Path.Combine(CloudSyncFilesLocationSetting.Value, Subdomain);
                }
                else
                {
                    syncFilesLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sync");
                }
            }

            // This runs on whichever source was chosen, so any of them may hold %VAR% references;
            // ones that can't be resolved stay as written.
            var result = Environment.ExpandEnvironmentVariables(syncFilesLocation);
            DirectoryCreator.Create(result);

            return result;
        }
    }
}
