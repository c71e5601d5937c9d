/*
 * Bundles the KMS client, the key identifier sent with each sign request, and the clock
 * GenerateToken uses for expiry; all three are fixed at construction.
 */
using Amazon.KeyManagementService;
using JWT;

namespace Dorlavex.Authentication.Tokens.JWT
{
    public class KMSSigningContext
    {
        public KMSSigningContext(IAmazonKeyManagementService keyManagementService, IDateTimeProvider dateTimeProvider, string keyId)
        {
            KeyManagementService = keyManagementService;
            KeyId = keyId;
            DateTimeProvider = dateTimeProvider;
        }

        public IDateTimeProvider DateTimeProvider { get; }

        public string KeyId { get; }

        public IAmazonKeyManagementService KeyManagementService { get; }
    }
}
