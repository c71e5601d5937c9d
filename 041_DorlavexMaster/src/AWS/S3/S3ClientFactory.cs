/*
 * Creates S3 clients with standard retries for the given region. When the integration profile
 * directive is set, the client either targets a localhost endpoint with fixed placeholder
 * credentials, if the localstack section enables S3, or uses the integration-test local profile.
 * Otherwise the SDK resolves credentials itself.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using System.Configuration;

namespace Dorlavex.Master.AWS.S3
{
    internal class S3ClientFactory : IS3ClientFactory
    {
        private static string LOCALSTACK_URL_TEMPLATE = @"http://localhost:{0}";
        public IAmazonS3 GetS3(RegionEndpoint region)
        {
            var config = new AmazonS3Config()
            {
                RegionEndpoint = region,
                RetryMode = RequestRetryMode.Standard,
            };

            if (AppDirectives.UseIntegrationAwsProfile)
            {
                var localstackSettings = ConfigurationManager.GetSection(LocalstackConfigurationSection.CONFIG_SECTION_LABEL) as LocalstackConfigurationSection;
                // GetSection returns null when the section is absent, and the null-conditional
                // comparison then evaluates to false, so the profile credentials are used.
                if (localstackSettings?.UseForS3 == true)
                {
                    // Path-style addressing keeps the bucket name in the URL path, so requests go
                    // to the plain localhost host instead of a bucket subdomain.
                    config.ForcePathStyle = true;
                    config.ServiceURL = string.Format(LOCALSTACK_URL_TEMPLATE, localstackSettings.S3Port);

                    return new AmazonS3Client(
                        new BasicAWSCredentials("localstack", "localstack"),
                        config);

                }

                return new AmazonS3Client(
                    GetAwsCredentials.ForLocalProfile(ClientFactory.LocalDevelopmentProfileNames.INTEGRATION_TESTS),
                    config);
            }

            return new AmazonS3Client(config);
        }
    }
}
