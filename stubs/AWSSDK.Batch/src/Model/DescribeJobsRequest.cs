// Stand-in for Amazon.Batch.Model.DescribeJobsRequest (AWSSDK.Batch): the members Dorlavex.Master uses.
namespace Amazon.Batch.Model
{
    public class DescribeJobsRequest
    {
        public System.Collections.Generic.List<string> Jobs { get; set; } = new System.Collections.Generic.List<string>();
    }
}
