/*
 * Reads the sync S3 region, bucket and base path from system settings and returns them as one
 * settings object. It fails if any of the three is missing. The values are read again on every
 * call and are not cached.
 */
using Dorlavex.Master.Repositories;
using Shared.Exceptions;

namespace Dorlavex.Master.Contexts
{
    class SyncS3SettingsProvider : ISyncS3SettingsProvider
    {
        public SyncS3SettingsProvider(ISystemSettingRepository systemSettingsRepository)
        {
            SystemSettingsRepository = systemSettingsRepository;
        }

        private ISystemSettingRepository SystemSettingsRepository { get; }

        public SyncS3Settings GetSettings()
        {
            var region = SystemSettingsRepository.Sync_S3_Region;
            var bucket = SystemSettingsRepository.Sync_S3_Bucket;
            var basePath = SystemSettingsRepository.Sync_S3_Base_Path;

            ValidateS3SpecificSettings(region, bucket, basePath);

            return new SyncS3Settings
            {
                Region = region,
                Bucket = bucket,
                BasePath = basePath,
            };
        }

        private void ValidateS3SpecificSettings(string region, string bucket, string basePath)
        {
            // Whitespace-only values count as missing. The message echoes all three values, such
            // as Region='' with Bucket='x', so the blank one is visible.
            if (string.IsNullOrWhiteSpace(region) || string.IsNullOrWhiteSpace(bucket) || string.IsNullOrWhiteSpace(basePath))
            {
                throw new NotConfiguredException(
                    "S3 configuration settings are incomplete. " +
                    $"Current settings: Region='{region}', Bucket='{bucket}', Base Path='{basePath}'.");
            }
        }
    }
}
