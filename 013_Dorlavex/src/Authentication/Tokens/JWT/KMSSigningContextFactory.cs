/*
 * Chooses how to reach KMS for token signing. When the integration AWS profile directive is set,
 * the client uses a named local credentials profile, standard retries, and the region and key ID
 * from the settings repository. Otherwise it uses the SDK's default client and the key ID from app
 * settings. Any failure is logged with a sanitised message and rethrown.
 */
using Amazon;
using Amazon.KeyManagementService;
using Amazon.KeyManagementService.Model;
using Amazon.Runtime;
using JWT;
using Dorlavex.Master;
using Dorlavex.Master.AWS;
using Dorlavex.Master.Repositories;
using Shared.Extensions;
using System;

namespace Dorlavex.Authentication.Tokens.JWT
{
    public class KMSSigningContextFactory
    {
        public KMSSigningContext CreateContext(bool isOnCloud, Logger logger, IJWTTokenSettingsRepository onPremSettings)
        {
            try
            {
                if (AppDirectives.UseIntegrationAwsProfile)
                {
                    return ContextForLocal(onPremSettings);
                }

                return new KMSSigningContext(
                    GetClient(),
                    new UtcDateTimeProvider(),
                    GetKey()
                );
            }
            catch (Exception ex)
            {
                logger.LogException(ex, ex.GetSanitisedMessage());
                // throw; rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        /// <summary>
        /// The parameterless client resolves credentials and region through the SDK's default
        /// lookup chain.
        /// </summary>
        private static IAmazonKeyManagementService GetClient()
        {
            // Running ECS or EC2 instance on new infra is preferred over this call
            var client = new AmazonKeyManagementServiceClient();
            return client;
        }

        private static string GetKey()
        {
            var handler = new GetAWSKMSKeyHandler();
            return handler.Handle();
        }

        private KMSSigningContext ContextForLocal(IJWTTokenSettingsRepository onPremSettings)
        {
            // The region name comes from settings; for example, "eu-west-2" resolves to that
            // region's endpoint.
            return new KMSSigningContext(GetClientForLocal(GetAWSRegion(onPremSettings.AWSRegion)),
                new UtcDateTimeProvider(),
                onPremSettings.KMSKeyID);
        }

        private static IAmazonKeyManagementService GetClientForLocal(RegionEndpoint region)
        {
            var config = new AmazonKeyManagementServiceConfig
                         {
                             RegionEndpoint = region,
                             RetryMode = RequestRetryMode.Standard,
                         };

            // Credentials come from the named local profile rather than the default chain.
            var client = new AmazonKeyManagementServiceClient(GetAwsCredentials.ForLocalProfile("dorlavex-dev-ninja-integration-tests"), config);
            return client;
        }

        //couple of different ways of retreiving this here, https://stackoverflow.com/a/76518324/3692, https://learn.microsoft.com/en-us/answers/questions/722502/how-to-get-the-region-from-ec2-via-c-sharp-sdk
        private RegionEndpoint GetAWSRegion(string regionName)
        {
            // Converts the stored system name to the SDK's RegionEndpoint.
            return RegionEndpoint.GetBySystemName(regionName);
        }
    }
}
