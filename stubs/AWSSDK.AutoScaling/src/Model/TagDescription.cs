// Stand-in for Amazon.AutoScaling.Model.TagDescription (AWSSDK.AutoScaling): a tag's key and value.
namespace Amazon.AutoScaling.Model
{
    public class TagDescription
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
