// Stand-in for Amazon.Batch.Model.ListJobsResponse (AWSSDK.Batch): the members Dorlavex.Master uses.
namespace Amazon.Batch.Model
{
    public class ListJobsResponse
    {
        public System.Collections.Generic.List<JobSummary> JobSummaryList { get; set; } = new System.Collections.Generic.List<JobSummary>();
    }
}
