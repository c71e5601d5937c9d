/*
 * Returns the KMS key identifier from the AWSKMSKey app setting, null when absent.
 */
using Shared.CQS;
using System.Configuration;

namespace Dorlavex.Authentication.Tokens.JWT
{
    public class GetAWSKMSKeyHandler : IParameterlessQueryHandler<string>
    {
        public string Handle()
        {
            return ConfigurationManager.AppSettings["AWSKMSKey"];
        }
    }
}
