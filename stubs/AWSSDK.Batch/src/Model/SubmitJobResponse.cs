// Stand-in for Amazon.Batch.Model.SubmitJobResponse (AWSSDK.Batch): the members Dorlavex.Master uses.
namespace Amazon.Batch.Model
{
    public class SubmitJobResponse
    {
        public string JobId { get; set; }
    }
}
