/*
 * Finds databases that still have a recorded build job ID but whose Hangfire job is no longer
 * alive, and cancels those builds through the database repository one at a time, using the master
 * context passed to Run.
 */
using Dorlavex.Hangfire;
using Dorlavex.Master;
using System.Diagnostics.CodeAnalysis;

namespace Dorlavex.Models.Hangfire.DatabaseBuild
{
    [ExcludeFromCodeCoverage]
    public class CancelBuildsHungInHangfire : ICancelBuildsHungInHangfire
    {
        public CancelBuildsHungInHangfire(IJobHelper jobHelper)
        {
            JobHelper = jobHelper;
        }
        private IJobHelper JobHelper { get; }

        public void Run(MasterContext masterContext)
        {
            var buildingDatabases = masterContext.DatabaseRepository.GetAllWithBuildJobID();
            foreach (var database in buildingDatabases)
            {
                // A job that is enqueued, processing or scheduled is still live, so its build is
                // left alone; any other state counts as hung.
                if (JobHelper.IsJobEnqueuedProcessingOrScheduled(database.BuildJobID))
                {
                    continue;
                }

                masterContext.Databases.CancelHungBuild(database.ID);
            }
        }
    }
}
