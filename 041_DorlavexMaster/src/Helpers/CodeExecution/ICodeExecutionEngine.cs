/*
 * Runs an IRunnable as a job against a given job DbContext, with a cancellation token and a flag
 * that says whether to store results.
 */
using System.Threading;
using Shared.EF.Context;
using Shared.Job;

namespace Dorlavex.Master.Helpers.CodeExecution
{
    public interface ICodeExecutionEngine<T> where T : IRunnable
    {
        void RunAsJob(IJobInfo job, IDbContext jobDbContext, T runnable, CancellationToken cancellationToken, bool storeResults);
    }
}
