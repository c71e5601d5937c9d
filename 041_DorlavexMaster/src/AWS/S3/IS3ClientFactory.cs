using Amazon;
using Amazon.S3;

namespace Dorlavex.Master.AWS.S3;

/// <summary>
/// interface to handle region switching
/// </summary>
public interface IS3ClientFactory
{
    /// <summary>
    /// Returns a client for the region given, so one factory serves buckets in any region.
    /// </summary>
    IAmazonS3 GetS3(RegionEndpoint region);
}
