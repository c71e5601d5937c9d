// Stand-in for Amazon.Lambda.InvocationType (AWSSDK.Lambda): the invocation kinds.
namespace Amazon.Lambda
{
    public class InvocationType
    {
        /// <summary>
        /// The real class also offers Event and DryRun.
        /// </summary>
        public static readonly InvocationType RequestResponse = new InvocationType("RequestResponse");

        public InvocationType(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString() => Value;
    }
}
