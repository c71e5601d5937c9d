// Stand-in for Amazon.Batch.IAmazonBatch (AWSSDK.Batch): the calls Dorlavex.Master makes.
using System;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Batch.Model;

namespace Amazon.Batch
{
    /// <summary>
    /// The real interface declares many more Batch operations than these four.
    /// </summary>
    public interface IAmazonBatch : IDisposable
    {
        Task<DescribeJobsResponse> DescribeJobsAsync(DescribeJobsRequest request, CancellationToken cancellationToken = default);
        Task<ListJobsResponse> ListJobsAsync(ListJobsRequest request, CancellationToken cancellationToken = default);
        Task<SubmitJobResponse> SubmitJobAsync(SubmitJobRequest request, CancellationToken cancellationToken = default);
        Task<TerminateJobResponse> TerminateJobAsync(TerminateJobRequest request, CancellationToken cancellationToken = default);
    }
}
