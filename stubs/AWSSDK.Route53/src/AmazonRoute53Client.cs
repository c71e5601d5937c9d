// Stand-in for Amazon.Route53.AmazonRoute53Client (AWSSDK.Route53). Route 53 cannot be reached from here: every call
// fails with an AmazonServiceException, as the real client does when the service does not answer.
using System.Threading;
using System.Threading.Tasks;
using Amazon.Route53.Model;
using Amazon.Runtime;

namespace Amazon.Route53
{
    public class AmazonRoute53Client : IAmazonRoute53
    {
        public AmazonRoute53Client(AWSCredentials credentials)
        {
        }

        public AmazonRoute53Client(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        public Task<ChangeResourceRecordSetsResponse> ChangeResourceRecordSetsAsync(ChangeResourceRecordSetsRequest request, CancellationToken cancellationToken = default)
            => Unreachable<ChangeResourceRecordSetsResponse>();

        public Task<ListResourceRecordSetsResponse> ListResourceRecordSetsAsync(ListResourceRecordSetsRequest request, CancellationToken cancellationToken = default)
            => Unreachable<ListResourceRecordSetsResponse>();

        private static Task<T> Unreachable<T>()
        {
            var tcs = new TaskCompletionSource<T>();
            tcs.SetException(new AmazonServiceException("Amazon Route 53 is not reachable from this machine."));
            return tcs.Task;
        }

        public void Dispose()
        {
        }
    }
}
