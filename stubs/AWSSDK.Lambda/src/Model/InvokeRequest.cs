// Stand-in for Amazon.Lambda.Model.InvokeRequest (AWSSDK.Lambda): the members Dorlavex.Master sets.
namespace Amazon.Lambda.Model
{
    public class InvokeRequest
    {
        public string FunctionName { get; set; }
        public InvocationType InvocationType { get; set; }
        public string Payload { get; set; }
    }
}
