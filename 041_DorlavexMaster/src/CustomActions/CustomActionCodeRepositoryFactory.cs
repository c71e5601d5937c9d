/*
 * Chooses where custom action code is read from. Create returns an S3-backed repository only when
 * the S3 feature flag is on and the current organisation is a cloud one. Otherwise it returns a
 * repository that reads the code stored on the action itself.
 */
using Dorlavex.Master.AWS.S3;
using Dorlavex.Master.Repositories;
using Shared.App.Session;
using Shared.Time;

namespace Dorlavex.Master.CustomActions
{
    public class CustomActionCodeRepositoryFactory : ICustomActionCodeRepositoryFactory
    {
        public CustomActionCodeRepositoryFactory(IOrganisationProvider organisationProvider, IS3ClientFactory s3ClientFactory, ICustomActionAssetsSettingsRepository settingsRepository, IFeatureFlagRepository featureFlagRepository) {
            OrganisationProvider = organisationProvider;
            S3ClientFactory = s3ClientFactory;
            SettingsRepository = settingsRepository;
            FeatureFlagRepository = featureFlagRepository;
        }

        private IOrganisationProvider OrganisationProvider { get; }
        private IS3ClientFactory S3ClientFactory { get; }
        private ICustomActionAssetsSettingsRepository SettingsRepository { get; }
        private IFeatureFlagRepository FeatureFlagRepository { get; }

        public ICustomActionCodeRepository Create() {
            if (!FeatureFlagRepository.Feature_EnableCustomActionCSharpUseS3 || !OrganisationProvider.Organisation.IsCloud)
                return new DBCustomActionCodeRepository();

            // The bucket region setting must be a system name such as "eu-west-1" for
            // RegionEndpoint.GetBySystemName to resolve it.
            var s3 = S3ClientFactory.GetS3(Amazon.RegionEndpoint.GetBySystemName(SettingsRepository.BucketRegion));
            // The organisation provider is passed on so the object key can be built from the
            // current organisation when the code is read.
            return new S3CustomActionCodeRepository(new S3Facade(s3, new SystemClock()), SettingsRepository.BucketName, OrganisationProvider);
        }
    }
}
