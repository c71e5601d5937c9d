/*
 * Blocking wrapper over the AWS Batch client: each public method builds one request, waits on the
 * async SDK call with WaitAndUnwrapException, and returns one field of the response. Any exception
 * raised while sending the request or reading its response is wrapped in a
 * BatchProcessingException that names the job, so callers handle a single exception type. The
 * client is obtained from the factory once, in the constructor, and is released when the facade is
 * disposed.
 */
using Amazon;
using Amazon.Batch;
using Amazon.Batch.Model;
using Nito.AsyncEx.Synchronous;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.AWS.Batch
{
    public class AWSBatchFacade : IAWSBatchFacade, IDisposable
    {
        public AWSBatchFacade(RegionEndpoint region, IAmazonClientFactory clientFactory)
        {
            AmazonBatchClient = clientFactory.GetBatch(region);
        }

        /// <summary>
        /// Shared by every call for the facade's lifetime and owned by the facade, since Dispose
        /// releases it.
        /// </summary>
        IAmazonBatch AmazonBatchClient { get; }
        /// <summary>
        /// Set by the first Dispose so later calls do nothing.
        /// </summary>
        private bool disposedValue;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public JobDetail GetJobDetail(string jobID)
        {
            try
            {
                var describeJobsRequest = new DescribeJobsRequest
                {
                    Jobs = new List<string> { jobID }
                };

                // WaitAndUnwrapException blocks and rethrows the SDK's own exception rather than
                // an AggregateException. SingleOrDefault gives null when the ID matches no job;
                // more than one returned job would throw here and be wrapped below.
                return AmazonBatchClient.DescribeJobsAsync(describeJobsRequest).WaitAndUnwrapException().Jobs.SingleOrDefault();
            }
            catch (Exception ex)
            {
                throw new BatchProcessingException($"Failed to retrieve details for job with ID '{jobID}'", ex);
            }
        }

        public List<JobSummary> GetJobs(string jobQueue, string jobName)
        {
            try
            {
                var listJobsRequest = new ListJobsRequest
                {
                    JobQueue = jobQueue,
                    Filters = new List<KeyValuesPair>
                    {
                        new KeyValuesPair
                        {
                            // Limits the listing to jobs in the given queue whose name matches
                            // jobName.
                            Name = "JOB_NAME",
                            Values = new List<string> { jobName }
                        }
                    }
                };

                return AmazonBatchClient.ListJobsAsync(listJobsRequest).WaitAndUnwrapException().JobSummaryList;
            }
            catch (Exception ex)
            {
                throw new BatchProcessingException($"Failed to retrieve jobs with name '{jobName}'", ex);
            }
        }

        /// <summary>
        /// Returns the job ID assigned by the service; parameters and tags, including a null tags,
        /// are passed through unchanged.
        /// </summary>
        public string SubmitJob(string jobName, string jobDefinition, string jobQueue, Dictionary<string, string> parameters, Dictionary<string, string> tags = null)
        {
            try
            {
                var submitJobRequest = new SubmitJobRequest
                {
                    JobName = jobName,
                    JobDefinition = jobDefinition,
                    JobQueue = jobQueue,
                    Parameters = parameters,
                    Tags = tags,
                };

                return AmazonBatchClient.SubmitJobAsync(submitJobRequest).WaitAndUnwrapException().JobId;
            }
            catch (Exception ex)
            {
                throw new BatchProcessingException($"Failed to submit job '{jobName}'", ex);
            }
        }

        public void TerminateJob(string jobID, string reason)
        {
            try
            {
                var terminateJobRequest = new TerminateJobRequest
                {
                    JobId = jobID,
                    Reason = reason,
                };

                // The response is discarded, so success means only that the call did not throw.
                AmazonBatchClient.TerminateJobAsync(terminateJobRequest).WaitAndUnwrapException();
            }
            catch (Exception ex)
            {
                throw new BatchProcessingException($"Failed to cancel job with id '{jobID}'", ex);
            }
        }

        /// <summary>
        /// The client is released only when disposing is true, and only once because of
        /// disposedValue.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    AmazonBatchClient?.Dispose();
                }

                disposedValue = true;
            }
        }
    }
}
