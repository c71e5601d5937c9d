/*
 * Builds an S3-backed sync log store from the system settings for region, bucket and base path,
 * scoped to the current organisation's ID. Create reads the three settings and rejects any that
 * are empty or whitespace with NotConfiguredException. It then turns the region name into an SDK
 * region and passes everything to the storage constructor, which goes on to check the region and
 * whether the bucket exists.
 */
using Amazon;
using Shared.Exceptions;
using Dorlavex.Identity;
using Dorlavex.Master.AWS.S3;
using Dorlavex.Master.Repositories;
using Shared.DateTimeProvider;

namespace Dorlavex.Master.Contexts.SourceLog.Storage
{
    internal class S3SyncLogStorageFactory : ISyncLogStorageFactory
    {
        public S3SyncLogStorageFactory(
            IOrganisation organisation,
            ISystemSettingRepository systemSettingsRepository,
            IS3ClientFactory amazonClientFactory,
            IDateTimeProvider dateTimeProvider)
        {
            Organisation = organisation;
            SystemSettingsRepository = systemSettingsRepository;
            AmazonClientFactory = amazonClientFactory;
            DateTimeProvider = dateTimeProvider;
        }

        private IOrganisation Organisation { get; }
        private ISystemSettingRepository SystemSettingsRepository { get; }
        private IS3ClientFactory AmazonClientFactory { get; }
        private IDateTimeProvider DateTimeProvider { get; }

        public ISyncLogStorage Create()
        {
            var region = SystemSettingsRepository.Sync_S3_Region;
            var bucket = SystemSettingsRepository.Sync_S3_Logs_Bucket;
            var basePath = SystemSettingsRepository.Sync_S3_Base_Path;

            // Validation comes before RegionEndpoint.GetBySystemName so that a blank region is
            // reported as incomplete configuration rather than surfacing as an unknown region.
            ValidateS3SpecificSettings(region, bucket, basePath);

            return new S3SyncLogStorage(
                RegionEndpoint.GetBySystemName(region),
                bucket,
                basePath,
                Organisation.ID,
                AmazonClientFactory,
                DateTimeProvider);
        }

        /// <summary>
        /// All three values are checked together, so the message does not say which setting is
        /// missing.
        /// </summary>
        private void ValidateS3SpecificSettings(string region, string bucket, string basePath)
        {
            if (string.IsNullOrWhiteSpace(region)
                || string.IsNullOrWhiteSpace(bucket)
                || string.IsNullOrWhiteSpace(basePath))
            {
                throw new NotConfiguredException("S3 configuration settings are incomplete. Region, Bucket and Base Path cannot be null or whitespace.");
            }
        }
    }
}
