// Stand-in for Amazon.Route53.IAmazonRoute53 (AWSSDK.Route53): the calls Dorlavex.Cloud makes.
using System;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Route53.Model;

namespace Amazon.Route53
{
    /// <summary>
    /// The real interface has many more Route 53 operations.
    /// </summary>
    public interface IAmazonRoute53 : IDisposable
    {
        Task<ChangeResourceRecordSetsResponse> ChangeResourceRecordSetsAsync(ChangeResourceRecordSetsRequest request, CancellationToken cancellationToken = default);

        Task<ListResourceRecordSetsResponse> ListResourceRecordSetsAsync(ListResourceRecordSetsRequest request, CancellationToken cancellationToken = default);
    }
}
