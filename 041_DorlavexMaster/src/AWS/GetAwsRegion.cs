using Amazon;
using Amazon.Runtime;
using System;

namespace Dorlavex.Master.AWS
{
    public class GetAwsRegion
    {
        private const string AWS_REGION = "AWS_REGION";

        /// <summary>
        /// Credentials attached a remote instance which have been configured by services
        /// such as IAM, KMS, etc. A key pair is not stored on the instance in these scenarios.
        /// We can fetch credentials either as a direct EC2 call via instance metadata, or
        /// the SDK's own interface can be leveraged to get the same information as shown below.
        /// Server/Lambda container is expected to have the region in its immutable Environment Variables.
        /// </summary>
        public static RegionEndpoint ForInstance()
        {
            // Falls back to the AWS_REGION variable when instance metadata is not reachable.
            try
            {
                return new InstanceProfileAWSRegion().Region;
            }
            catch (Exception)
            {
                var currentRegion = Environment.GetEnvironmentVariable(AWS_REGION);
                if (string.IsNullOrEmpty(currentRegion)) throw new Exception($"Environment variable {AWS_REGION} is null or empty.");

                // Looks the region up by its system name.
                return RegionEndpoint.GetBySystemName(currentRegion);
            }
        }

        public static RegionEndpoint ForLocal()
        {
            return RegionEndpoint.APSoutheast2;
        }

        /// <summary>
        /// If we are running in a debugger, use App.config section that declares this region.
        /// Else, we're running in the container (Lambda or Server) environments and should fetch the region from EC2MetaData.
        /// </summary>
        public RegionEndpoint ForLocalOrInstance()
        {
            // When the integration profile is on, the fixed local region is used; otherwise the
            // region is looked up from the instance.
            if (!AppDirectives.UseIntegrationAwsProfile)
            {
                return GetAwsRegion.ForInstance();
            }
            return GetAwsRegion.ForLocal();
        }
    }
}
