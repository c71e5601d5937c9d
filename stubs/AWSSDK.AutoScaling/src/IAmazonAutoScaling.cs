// Stand-in for Amazon.AutoScaling.IAmazonAutoScaling (AWSSDK.AutoScaling): the call Dorlavex makes.
using System;
using Amazon.AutoScaling.Model;

namespace Amazon.AutoScaling
{
    public interface IAmazonAutoScaling : IDisposable
    {
        DescribeTagsResponse DescribeTags(DescribeTagsRequest request);
    }
}
