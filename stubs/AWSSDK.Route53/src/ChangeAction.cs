// Stand-in for Amazon.Route53.ChangeAction (AWSSDK.Route53): the change kinds of a record batch.
using Amazon.Runtime;

namespace Amazon.Route53
{
    public class ChangeAction : ConstantClass
    {
        public static readonly ChangeAction CREATE = new ChangeAction("CREATE");
        public static readonly ChangeAction DELETE = new ChangeAction("DELETE");
        public static readonly ChangeAction UPSERT = new ChangeAction("UPSERT");

        public ChangeAction(string value) : base(value)
        {
        }
    }
}
