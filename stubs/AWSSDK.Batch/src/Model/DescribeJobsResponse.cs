// Stand-in for Amazon.Batch.Model.DescribeJobsResponse (AWSSDK.Batch): the members Dorlavex.Master uses.
namespace Amazon.Batch.Model
{
    public class DescribeJobsResponse
    {
        public System.Collections.Generic.List<JobDetail> Jobs { get; set; } = new System.Collections.Generic.List<JobDetail>();
    }
}
