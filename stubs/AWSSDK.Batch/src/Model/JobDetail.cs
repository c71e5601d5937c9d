// Stand-in for Amazon.Batch.Model.JobDetail (AWSSDK.Batch): the members Dorlavex.Master uses.
namespace Amazon.Batch.Model
{
    public class JobDetail
    {
        public string JobId { get; set; }
        public string JobName { get; set; }
        public string Status { get; set; }
        public string StatusReason { get; set; }
    }
}
