// Stand-in for Amazon.Route53.Model.ResourceRecordSet and AliasTarget (AWSSDK.Route53): an alias A record.
namespace Amazon.Route53.Model
{
    public class ResourceRecordSet
    {
        public string Name { get; set; }
        public RRType Type { get; set; }
        public AliasTarget AliasTarget { get; set; }
    }

    public class AliasTarget
    {
        public AliasTarget()
        {
        }

        public AliasTarget(string hostedZoneId, string dnsName)
        {
            HostedZoneId = hostedZoneId;
            DNSName = dnsName;
        }

        public string HostedZoneId { get; set; }
        public string DNSName { get; set; }
        public bool EvaluateTargetHealth { get; set; }
    }
}
