// Stand-in for Amazon.Batch.Model.TerminateJobRequest (AWSSDK.Batch): the members Dorlavex.Master uses.
namespace Amazon.Batch.Model
{
    public class TerminateJobRequest
    {
        public string JobId { get; set; }
        public string Reason { get; set; }
    }
}
