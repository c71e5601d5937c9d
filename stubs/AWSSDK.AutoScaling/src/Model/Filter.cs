// Stand-in for Amazon.AutoScaling.Model.Filter (AWSSDK.AutoScaling): a tag filter by name and values.
using System.Collections.Generic;

namespace Amazon.AutoScaling.Model
{
    public class Filter
    {
        public string Name { get; set; }
        public List<string> Values { get; set; } = new List<string>();
    }
}
