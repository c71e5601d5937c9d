/*
 * Hands out AWS clients; Batch and KMS clients are requested per region, and the Lambda client is
 * requested without one.
 */
using Amazon;
using Amazon.Batch;
using Amazon.KeyManagementService;
using Amazon.Lambda;

namespace Dorlavex.Master.AWS;

public interface IAmazonClientFactory
{
    public IAmazonBatch GetBatch(RegionEndpoint region);
    public IAmazonKeyManagementService GetKMS(RegionEndpoint region);
    public IAmazonLambda GetLambda();
}
