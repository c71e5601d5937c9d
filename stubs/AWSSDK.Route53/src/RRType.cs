// Stand-in for Amazon.Route53.RRType (AWSSDK.Route53): the record type Dorlavex.Cloud uses.
using Amazon.Runtime;

namespace Amazon.Route53
{
    public class RRType : ConstantClass
    {
        public static readonly RRType A = new RRType("A");

        public RRType(string value) : base(value)
        {
        }
    }
}
