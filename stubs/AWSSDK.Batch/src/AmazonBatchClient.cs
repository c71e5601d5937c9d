// Stand-in for Amazon.Batch.AmazonBatchClient (AWSSDK.Batch). AWS Batch cannot be reached from here:
// every call fails with an AmazonServiceException, as the real client does when the service does not answer.
using System.Threading;
using System.Threading.Tasks;
using Amazon.Batch.Model;
using Amazon.Runtime;

namespace Amazon.Batch
{
    public class AmazonBatchClient : IAmazonBatch
    {
        public AmazonBatchClient(RegionEndpoint region)
        {
            Region = region;
        }

        /// <summary>
        /// The credentials are ignored here, whereas the real client signs its requests with them.
        /// </summary>
        public AmazonBatchClient(AWSCredentials credentials, RegionEndpoint region)
        {
            Region = region;
        }

        private RegionEndpoint Region { get; }

        public Task<DescribeJobsResponse> DescribeJobsAsync(DescribeJobsRequest request, CancellationToken cancellationToken = default) => Unreachable<DescribeJobsResponse>();

        public Task<ListJobsResponse> ListJobsAsync(ListJobsRequest request, CancellationToken cancellationToken = default) => Unreachable<ListJobsResponse>();

        public Task<SubmitJobResponse> SubmitJobAsync(SubmitJobRequest request, CancellationToken cancellationToken = default) => Unreachable<SubmitJobResponse>();

        public Task<TerminateJobResponse> TerminateJobAsync(TerminateJobRequest request, CancellationToken cancellationToken = default) => Unreachable<TerminateJobResponse>();

        public void Dispose()
        {
        }

        private Task<T> Unreachable<T>()
        {
            var tcs = new TaskCompletionSource<T>();
            tcs.SetException(new AmazonServiceException($"AWS Batch ({Region?.SystemName ?? "default region"}) is not reachable from this machine."));
            return tcs.Task;
        }
    }
}
