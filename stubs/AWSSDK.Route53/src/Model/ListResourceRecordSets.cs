// Stand-in for Amazon.Route53.Model.ListResourceRecordSetsRequest/Response (AWSSDK.Route53).
using System.Collections.Generic;

namespace Amazon.Route53.Model
{
    public class ListResourceRecordSetsRequest
    {
        public ListResourceRecordSetsRequest(string hostedZoneId)
        {
            HostedZoneId = hostedZoneId;
        }

        public string HostedZoneId { get; set; }
        public RRType StartRecordType { get; set; }
        public string StartRecordName { get; set; }
        public string MaxItems { get; set; }
    }

    /// <summary>
    /// The real response also has IsTruncated and NextRecordName for paging.
    /// </summary>
    public class ListResourceRecordSetsResponse
    {
        public List<ResourceRecordSet> ResourceRecordSets { get; set; } = new List<ResourceRecordSet>();
    }
}
