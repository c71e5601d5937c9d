/*
 * Chooses the sync-files location provider for the current deployment. Cloud instances get a
 * provider driven by the cloud setting and the subdomain. On-premise instances get one driven by
 * the system setting alone.
 */
using Dorlavex.Cloud;
using Dorlavex.Cloud.Settings.Read;
using Dorlavex.Identity;
using Dorlavex.Master.Repositories;

namespace Dorlavex.App
{
    public static class SyncFilesLocationProviderFactory
    {
        public static Dorlavex.Master.App.ISyncFilesLocationProvider Create(
            ISystemSettingRepository systemSettingRepository,
            ICloudGlobalSettingValueProvider cloudSettings,
            bool isOnCloud,
            Subdomain subdomain,
            Shared.Helpers.FileSystem.IDirectoryCreator directoryCreator)
        {
            // The subdomain and cloud settings are used only on this branch; on premise they are
            // ignored.
            if (isOnCloud)
            {
                return new CloudSyncFilesLocationProvider(
                    new CloudSyncFilesLocationSetting(cloudSettings),
                    systemSettingRepository,
                    subdomain,
                    directoryCreator);
            }

            return new OnPremiseSyncFilesLocationProvider(systemSettingRepository, directoryCreator);
        }
    }
}
