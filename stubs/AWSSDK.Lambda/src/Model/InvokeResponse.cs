// Stand-in for Amazon.Lambda.Model.InvokeResponse (AWSSDK.Lambda): the members Dorlavex.Master reads.
using System.IO;

namespace Amazon.Lambda.Model
{
    public class InvokeResponse
    {
        public string FunctionError { get; set; }
        public int StatusCode { get; set; }
        public MemoryStream Payload { get; set; }
    }
}
