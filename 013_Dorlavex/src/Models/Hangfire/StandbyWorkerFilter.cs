/*
 * Holds jobs back while the worker is on standby: on each state election it checks whether the job
 * is about to start processing and whether the worker state source reports a pause.
 */
using System;
using Hangfire.States;
using Dorlavex.Master.Abstractions.Background;
using NLog;

namespace Dorlavex.Models.Hangfire
{
    public class StandbyWorkerFilter : IElectStateFilter
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IWorkerStateSource _workerStateSource;

        private readonly TimeSpan JobDelayConst = TimeSpan.FromMinutes(2);

        public StandbyWorkerFilter(IWorkerStateSource workerStateSource)
        {
            _workerStateSource = workerStateSource;
        }

        public void OnStateElection(ElectStateContext context)
        {
            if (context.CandidateState is ProcessingState && _workerStateSource.IsPaused())
            {
                Logger.Info("Worker on standby - job {JobId} : '{JobName}' rescheduled", context.BackgroundJob.Id, context.BackgroundJob.Job);
                // Replacing the candidate state schedules the job two minutes from now instead of
                // running it, so it is elected again later and rechecked.
                context.CandidateState = new ScheduledState(JobDelayConst)
                {
                    Reason = "Worker is on standby."
                };
            }
        }
    }
}
