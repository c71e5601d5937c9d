// Stand-in for Amazon.AutoScaling.AmazonAutoScalingClient (AWSSDK.AutoScaling). Auto Scaling cannot be reached from
// here: every call fails with an AmazonServiceException, as the real client does when the service does not answer.
using Amazon.AutoScaling.Model;
using Amazon.Runtime;

namespace Amazon.AutoScaling
{
    public class AmazonAutoScalingClient : IAmazonAutoScaling
    {
        public AmazonAutoScalingClient()
        {
        }

        public DescribeTagsResponse DescribeTags(DescribeTagsRequest request)
        {
            throw new AmazonServiceException("AWS Auto Scaling is not reachable from this machine.");
        }

        public void Dispose()
        {
        }
    }
}
