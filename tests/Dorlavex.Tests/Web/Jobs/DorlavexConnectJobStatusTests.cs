/*
 * Gives the service a faked run context whose GetByJobIDOrThrow returns a run with the row's
 * stored status. It then compares GetJobStatus for a job ID with the expected job status.
 */
using Dorlavex.Jobs;
using Dorlavex.Jobs.DorlavexConnects;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Xunit;

namespace Dorlavex.Tests.Web.Jobs
{
    /// <summary>
    /// The job status the connector job reports for a run, read from the run's stored status.
    /// </summary>
    public class DorlavexConnectJobStatusTests
    {
        /// <summary>
        /// Only GetByJobIDOrThrow is answered, so any other call to the context fails the test; the
        /// service's other two arguments are null.
        /// </summary>
        private static DorlavexConnectService Service(System.Func<object[], object> getByJobId) =>
            new DorlavexConnectService(new Fake<IDorlavexConnectRunContext>().On("GetByJobIDOrThrow", getByJobId).Object, null, null);

        /// <summary>
        /// Each run status maps to the job status of the same name, except Canceling, which still
        /// reports InProgress.
        /// </summary>
        [Theory]
        [InlineData(DorlavexConnectRunStatus.Queued, JobStatus.Queued)]
        [InlineData(DorlavexConnectRunStatus.InProgress, JobStatus.InProgress)]
        [InlineData(DorlavexConnectRunStatus.Canceling, JobStatus.InProgress)]
        [InlineData(DorlavexConnectRunStatus.Canceled, JobStatus.Canceled)]
        [InlineData(DorlavexConnectRunStatus.Failed, JobStatus.Failed)]
        [InlineData(DorlavexConnectRunStatus.Complete, JobStatus.Complete)]
        public void Run_status_maps_to_job_status(DorlavexConnectRunStatus runStatus, JobStatus expected)
        {
            var service = Service(_ => new DorlavexConnectRun { JobStatus = runStatus });

            Assert.Equal(expected, service.GetJobStatus("17"));
        }
    }
}
