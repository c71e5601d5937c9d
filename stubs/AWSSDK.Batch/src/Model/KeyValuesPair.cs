// Stand-in for Amazon.Batch.Model.KeyValuesPair (AWSSDK.Batch): the members Dorlavex.Master uses.
namespace Amazon.Batch.Model
{
    public class KeyValuesPair
    {
        public string Name { get; set; }
        public System.Collections.Generic.List<string> Values { get; set; } = new System.Collections.Generic.List<string>();
    }
}
