// Stand-in for Amazon.AutoScaling.Model.DescribeTagsResponse (AWSSDK.AutoScaling): the tags Dorlavex reads.
using System.Collections.Generic;

namespace Amazon.AutoScaling.Model
{
    public class DescribeTagsResponse
    {
        public List<TagDescription> Tags { get; set; } = new List<TagDescription>();
    }
}
