// Stand-in for Amazon.Batch.Model.ListJobsRequest (AWSSDK.Batch): the members Dorlavex.Master uses.
namespace Amazon.Batch.Model
{
    public class ListJobsRequest
    {
        public string JobQueue { get; set; }
        public System.Collections.Generic.List<KeyValuesPair> Filters { get; set; } = new System.Collections.Generic.List<KeyValuesPair>();
    }
}
