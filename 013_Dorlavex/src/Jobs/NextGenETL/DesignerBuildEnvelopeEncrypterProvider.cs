/*
 * Hands out envelope encryptors for designer builds, built by the AWS KMS envelope encryptor from
 * one fixed master-key alias and the injected client factory; each Get call builds a new
 * encryptor.
 */
namespace Dorlavex.Jobs.NextGenETL
{
    using Dorlavex.Master.AWS;
    using Dorlavex.Master.Security;

    public class DesignerBuildEnvelopeEncrypterProvider : IEnvelopeEncryptorProvider
    {
        public DesignerBuildEnvelopeEncrypterProvider(IAmazonClientFactory clientFactory)
        {
            this.ClientFactory = clientFactory;
        }

        private IAmazonClientFactory ClientFactory { get; }

        public IEnvelopeEncryptor Get(Amazon.RegionEndpoint region)
        {
            var aliasName = "alias/DESIGNER-BUILD-ENVELOPE-ENCRYPTION";
            return AWSKMSEnvelopeEncryptor.FromMasterKeyAlias(this.ClientFactory, aliasName, null);
        }
    }
}
