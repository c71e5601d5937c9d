/*
 * Builds an S3SourceStorage for the current organisation from three system settings: region,
 * config bucket and base path. All three must be non-blank, or NotConfiguredException is raised
 * before any S3 work starts. The region name is turned into an endpoint, and the organisation ID
 * becomes part of every storage key. The client factory and sanitiser are passed through
 * unchanged, and each Create call returns a new storage that checks its bucket when it is
 * constructed.
 */
using Dorlavex.Master.AWS.S3;
using Dorlavex.Master.Repositories;
using Shared.Exceptions;
using Dorlavex.Identity;
using Amazon;

namespace Dorlavex.Master.Contexts.SyncSource.Storage
{
    public class S3SourceStorageFactory : ISourceStorageFactory
    {
        public S3SourceStorageFactory(
            IOrganisation organisation,
            ISystemSettingRepository systemSettingsRepository,
            IS3ClientFactory amazonClientFactory,
            ISyncConfigFileSanitiser syncConfigFileSanitiser)
        {
            Organisation = organisation;
            SystemSettingsRepository = systemSettingsRepository;
            AmazonClientFactory = amazonClientFactory;
            SyncConfigFileSanitiser = syncConfigFileSanitiser;
        }

        private IOrganisation Organisation { get; }
        private ISystemSettingRepository SystemSettingsRepository { get; }
        private IS3ClientFactory AmazonClientFactory { get; }
        private ISyncConfigFileSanitiser SyncConfigFileSanitiser { get; }

        public ISourceStorage Create()
        {
            // The settings are read on each Create call, so a change to them takes effect on the
            // next storage that is created.
            var region = SystemSettingsRepository.Sync_S3_Region;
            var bucket = SystemSettingsRepository.Sync_S3_Config_Bucket;
            var basePath = SystemSettingsRepository.Sync_S3_Base_Path;

            // This check covers blank values only. An unrecognised region name passes here and is
            // rejected later by the S3SourceStorage constructor.
            ValidateS3SpecificSettings(region, bucket, basePath);

            // The organisation's ID value is what scopes the storage's key prefix, so storages for
            // different organisations never share files.
            return new S3SourceStorage(
                RegionEndpoint.GetBySystemName(region),
                bucket,
                basePath,
                Organisation.ID.Value,
                AmazonClientFactory, SyncConfigFileSanitiser
            );
        }

        private void ValidateS3SpecificSettings(string region, string bucket,
            string basePath)
        {
            if (string.IsNullOrWhiteSpace(region) || string.IsNullOrWhiteSpace(bucket) ||
                string.IsNullOrWhiteSpace(basePath))
            {
                // The message includes all three values, blank ones too, so it shows which setting
                // is empty; for example, Region='' with the other two filled in.
                throw new NotConfiguredException(
                    "S3 configuration settings are incomplete. Current settings: Region='" + region +
                    "', Config Bucket='" + bucket + "', Base Path='" + basePath + "'.");
            }
        }
    }
}
