/*
 * Reads the optional "localstack" configuration section that S3ClientFactory consults: whether S3
 * should be served from a local endpoint, and the port that endpoint listens on.
 */
using System.Configuration;

namespace Dorlavex.Master.AWS
{
    public class LocalstackConfigurationSection : ConfigurationSection
    {
        public const string CONFIG_SECTION_LABEL = "localstack";
        private const string USE_FOR_S3 = "useForS3";
        private const string S3_PORT = "s3Port";

        [ConfigurationProperty(USE_FOR_S3, IsRequired = false)]
        public bool UseForS3
        {
            get
            {
                return (bool)this[USE_FOR_S3];
            }
        }

        [ConfigurationProperty(S3_PORT, IsRequired = false)]
        public int S3Port
        {
            get
            {
                return (int)this[S3_PORT];
            }
        }
    }
}
