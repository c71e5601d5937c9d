/*
 * Builds AWS Batch, KMS and Lambda clients, choosing by AppDirectives.UseIntegrationAwsProfile
 * between the SDK's default credential resolution and credentials from the local integration-test
 * profile. On the default path, Batch uses the caller's region, KMS uses the caller's region or
 * else the EC2 instance metadata region, and Lambda leaves the region to the SDK. On the profile
 * path, KMS and Lambda are fixed to APSoutheast2, while Batch still uses the region the caller
 * passes.
 */
using Amazon;
using Amazon.Batch;
using Amazon.KeyManagementService;
using Amazon.Lambda;
using Amazon.Util;

namespace Dorlavex.Master.AWS
{
    public class ClientFactory : IAmazonClientFactory
    {
        public static class LocalDevelopmentProfileNames
        {
            public const string INTEGRATION_TESTS = "dorlavex-dev-ninja-integration-tests";
        }

        private readonly RegionEndpoint _regionForIntegrationTests = RegionEndpoint.APSoutheast2;

        public IAmazonBatch GetBatch(RegionEndpoint region)
        {
            if (!AppDirectives.UseIntegrationAwsProfile)
            {
                return new AmazonBatchClient(region);
            }
            return new AmazonBatchClient(GetCredentialsForIntegrationTests(), region);
        }

        public IAmazonKeyManagementService GetKMS(RegionEndpoint region = null)
        {
            if (!AppDirectives.UseIntegrationAwsProfile)
            {
                return new AmazonKeyManagementServiceClient(region ?? EC2InstanceMetadata.Region);
            }

            return new AmazonKeyManagementServiceClient(GetCredentialsForIntegrationTests(), _regionForIntegrationTests);
        }

        public IAmazonLambda GetLambda()
        {
            if (!AppDirectives.UseIntegrationAwsProfile)
            {
                return new AmazonLambdaClient();
            }

            return new AmazonLambdaClient(GetCredentialsForIntegrationTests(), _regionForIntegrationTests);
        }

        /// <summary>
        /// ForLocalProfile throws if the named profile is not installed, so no client is built on
        /// the profile path without it.
        /// </summary>
        private static Amazon.Runtime.AWSCredentials GetCredentialsForIntegrationTests() =>
            GetAwsCredentials.ForLocalProfile(LocalDevelopmentProfileNames.INTEGRATION_TESTS);
    }
}
