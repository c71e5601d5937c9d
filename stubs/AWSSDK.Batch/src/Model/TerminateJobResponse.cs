// Stand-in for Amazon.Batch.Model.TerminateJobResponse (AWSSDK.Batch): the members Dorlavex.Master uses.
namespace Amazon.Batch.Model
{
    public class TerminateJobResponse
    {
    }
}
