/*
 * Disposable wrapper over AWS Batch jobs: fetch one job's detail, list summaries by queue and
 * name, submit with optional tags, and terminate with a reason.
 */
using System;
using System.Collections.Generic;
using Amazon.Batch.Model;

namespace Dorlavex.Master.AWS.Batch;

public interface IAWSBatchFacade : IDisposable
{
    JobDetail GetJobDetail(string jobID);

    List<JobSummary> GetJobs(string jobQueue, string jobName);

    string SubmitJob(
        string jobName,
        string jobDefinition,
        string jobQueue,
        Dictionary<string, string> parameters,
        Dictionary<string, string> tags = null);

    void TerminateJob(string jobID, string reason);
}
