// Stand-in for Amazon.Route53.Model.Change, ChangeBatch and ChangeResourceRecordSetsRequest/Response (AWSSDK.Route53).
using System.Collections.Generic;

namespace Amazon.Route53.Model
{
    public class Change
    {
        public Change(ChangeAction action, ResourceRecordSet resourceRecordSet)
        {
            Action = action;
            ResourceRecordSet = resourceRecordSet;
        }

        public ChangeAction Action { get; set; }
        public ResourceRecordSet ResourceRecordSet { get; set; }
    }

    /// <summary>
    /// The real class also has a parameterless constructor and a Comment property.
    /// </summary>
    public class ChangeBatch
    {
        public ChangeBatch(List<Change> changes)
        {
            Changes = changes;
        }

        public List<Change> Changes { get; set; }
    }

    public class ChangeResourceRecordSetsRequest
    {
        public ChangeResourceRecordSetsRequest(string hostedZoneId, ChangeBatch changeBatch)
        {
            HostedZoneId = hostedZoneId;
            ChangeBatch = changeBatch;
        }

        public string HostedZoneId { get; set; }
        public ChangeBatch ChangeBatch { get; set; }
    }

    /// <summary>
    /// The real response also carries ChangeInfo.
    /// </summary>
    public class ChangeResourceRecordSetsResponse
    {
    }
}
