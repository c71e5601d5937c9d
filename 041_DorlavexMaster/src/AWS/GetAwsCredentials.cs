using Amazon.Runtime;
using Amazon.Runtime.CredentialManagement;
using System;
using System.Diagnostics;

namespace Dorlavex.Master.AWS
{
    public class GetAwsCredentials
    {
        /// <summary>
        /// Credentials and profiles stored on a local machine to simulate the instance of the
        /// application connecting to remote AWS resources.
        /// </summary>
        public static AWSCredentials ForLocalProfile(string profile)
        {
            var chain = new CredentialProfileStoreChain();
            if (!chain.TryGetAWSCredentials(profile, out AWSCredentials awsCredentials))
            {
                throw new Exception("You must have the following AWS profile installed to instantiate this class locally: " + profile);
            }

            // An exact type match, so subclasses of the SSO credentials are returned without this
            // setup.
            if (awsCredentials.GetType() == typeof(SSOAWSCredentials))
            {
                var sso = awsCredentials as SSOAWSCredentials;
                sso.Options.ClientName = "SSO-Dorlavex-"+ Environment.UserName;
                // When login is needed, opens the verification page in the default browser through
                // the shell.
                sso.Options.SsoVerificationCallback = (args) =>
                {
                    // launch the url for verification
                    Process.Start(new ProcessStartInfo { FileName = args.VerificationUriComplete, UseShellExecute = true });
                };
                return sso;
            }
            return awsCredentials;
        }

        private const string AWS_ACCESS_KEY = "AWS_ACCESS_KEY_ID";
        private const string AWS_SECRET_KEY = "AWS_SECRET_ACCESS_KEY";
        private const string AWS_TOKEN = "AWS_SESSION_TOKEN";

        /// <summary>
        /// Credentials attached a remote instance which have been configured by services
        /// such as IAM, KMS, etc. A key pair is not stored on the instance in these scenarios.
        /// We can fetch credentials either as a direct EC2 call via instance metadata, or
        /// the SDK's own interface can be leveraged to get the same information as shown below.
        /// </summary>
        public static ImmutableCredentials ForInstance()
        {
            //Attempt Instance
            try
            {
                using (var instanceProfileCredentials = new InstanceProfileAWSCredentials())
                {
                    return instanceProfileCredentials.GetCredentials();
                }
            }
            catch (Exception)
            {
                try
                {
                    using (var ecsTaskCredentials = new ECSTaskCredentials())
                    {
                        return ecsTaskCredentials.GetCredentials();
                    }
                }
                catch (Exception)
                {

                    //Attempt Environment Variables
                    var AccessKey = Environment.GetEnvironmentVariable(AWS_ACCESS_KEY);
                    // All three variables are required; a missing session token fails even when
                    // the key pair is present.
                    if (string.IsNullOrEmpty(AccessKey)) throw new Exception($"Environment variable {AWS_ACCESS_KEY} is null or empty.");

                    var Secret = Environment.GetEnvironmentVariable(AWS_SECRET_KEY);
                    if (string.IsNullOrEmpty(Secret)) throw new Exception($"Environment variable {AWS_SECRET_KEY} is null or empty.");

                    var Token = Environment.GetEnvironmentVariable(AWS_TOKEN);
                    if (string.IsNullOrEmpty(Token)) throw new Exception($"Environment variable {AWS_TOKEN} is null or empty.");

                    return new ImmutableCredentials(AccessKey, Secret, Token);
                }
            }
        }

        /// <summary>
        /// If we are running in a debugger, use App.config section that declares and ECS credential provider profile to discover credentials from local AWS profile.
        /// Else, we're running in the container (Lambda or Server) environments and should fetch credentials via EC2 Metadata service or
        /// environment variables, based on the active service handling the container.
        /// </summary>
        public ImmutableCredentials ForLocalOrInstance(string profile = "default")
        {
            // When the integration profile is switched on, the named local profile is used instead
            // of instance credentials.
            if (!AppDirectives.UseIntegrationAwsProfile)
            {
                return GetAwsCredentials.ForInstance();
            }
            return GetAwsCredentials.ForLocalProfile(profile).GetCredentials();
        }
    }
}
