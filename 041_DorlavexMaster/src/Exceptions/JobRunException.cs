/*
 * Exception that carries the job info for a failed job run.
 */
using Shared.Job;
using System;

namespace Dorlavex.Master.Exceptions;

public class JobRunException : Exception
{
    public JobRunException(IJobInfo job)
    {
        Job = job;
    }

    /// <summary>
    /// Copies the inner exception's message. A null innerException would throw here.
    /// </summary>
    public JobRunException(IJobInfo job, Exception innerException) : base(innerException.Message, innerException)
    {
        Job = job;
    }

    public IJobInfo Job { get; private set; }
}
