/*
 * Runs one database build step inside a common wrapper: the cancellation callback is checked, a
 * stopwatch times the subclass's ExecuteStepImplementation, and any failure reaches the caller as
 * a StepException. Subclasses record their outcome in StepSummaryLog, which PostExecute stamps
 * with the elapsed time and writes to the default logger.
 */
using System;
using System.Diagnostics;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal abstract class AbstractBuildStep : IBuildStep
    {
        protected Action CheckAndThrowToCancel;
		protected IDatabaseBuilder DatabaseBuilder;
        protected IBuildLogger DefaultLogs;
        protected LogEntry StepSummaryLog;
        private Stopwatch ExecutionStopWatch;
        public TimeSpan Duration { get; private set; }

        public AbstractBuildStep(IDatabaseBuilder databaseBuilder, IBuildLogger logs = null, Action checkAndThrowToCancel = null)
        {
			DatabaseBuilder = databaseBuilder;
            DefaultLogs = logs;
            CheckAndThrowToCancel = checkAndThrowToCancel;
        }

        /// <summary>
        /// Returns without logging when there is no summary, no logger, or the summary's exception
        /// is itself a StepException. The flag passed to Log is false only while the builder
        /// reports a cancellation request.
        /// </summary>
        public void AddStepSummaryLogTo(IBuildLogger logs)
        {
            if (StepSummaryLog == null || logs == null || StepSummaryLog.Exception is StepException)
            {
                return;
            }

            if (DatabaseBuilder.IsCancellationRequested())
            {
                logs.Log(StepSummaryLog, false);
            }
            else
            {
                logs.Log(StepSummaryLog, true);
            }
        }

        /// <summary>
        /// PreExecute runs outside the try, so a cancellation thrown there propagates unwrapped,
        /// and PostExecute, with its timing and logging, never runs.
        /// </summary>
        public void Execute()
        {
            PreExecute();
            try
            {
                ExecuteStepImplementation();
            }
            catch (StepException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new StepException("Step exception.", e);
            }
            finally
            {
                PostExecute();
            }
        }

        protected abstract void ExecuteStepImplementation();

        private void PostExecute()
        {
            Duration = ExecutionStopWatch.Elapsed;
            if (StepSummaryLog != null)
            {
                StepSummaryLog.Duration = ExecutionStopWatch.Elapsed;
            }

            AddStepSummaryLogTo(DefaultLogs);
        }

        private void PreExecute()
        {
            CheckAndThrowToCancel?.Invoke();
            ExecutionStopWatch = Stopwatch.StartNew();
        }
    }
}
