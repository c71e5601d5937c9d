// Stand-in for Amazon.AutoScaling.Model.DescribeTagsRequest (AWSSDK.AutoScaling): the members Dorlavex sets.
using System.Collections.Generic;

namespace Amazon.AutoScaling.Model
{
    public class DescribeTagsRequest
    {
        public List<Filter> Filters { get; set; } = new List<Filter>();
    }
}
