// Stand-in for Amazon.Batch.Model.SubmitJobRequest (AWSSDK.Batch): the members Dorlavex.Master uses.
namespace Amazon.Batch.Model
{
    /// <summary>
    /// The real request also has retry, timeout and override members.
    /// </summary>
    public class SubmitJobRequest
    {
        public string JobName { get; set; }
        public string JobDefinition { get; set; }
        public string JobQueue { get; set; }
        public System.Collections.Generic.Dictionary<string, string> Parameters { get; set; }
        public System.Collections.Generic.Dictionary<string, string> Tags { get; set; }
    }
}
