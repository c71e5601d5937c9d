/*
 * Creates the Quanta table and then loads it one stream at a time, collecting whether any load
 * reported data warnings. Create is the only way to get an instance, since the constructor is
 * private; it wraps the step in StreamsStepStagingTablesDecorator when the builder requires the
 * financial load optimisation, so callers work through IStreamsStep either way.
 */
using Autofac;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal class StreamsStep : AbstractBuildStep, IStreamsStep
    {
        private StreamsStep(
            IDatabaseBuilder databaseBuilder,
            IDataItemViewManager viewManager,
            IDataItemErrorReporter dataItemErrorReporter,
            // optional parameters
            IBuildLogger logs = null,
            Action checkAndThrowToCancel = null)
            : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
            ViewManager = viewManager;
            DataItemErrorReporter = dataItemErrorReporter;
        }

        public static IStreamsStep Create(
            IDatabaseBuilder databaseBuilder,
            IDataItemViewManager viewManager,
            IDataItemErrorReporter dataItemErrorReporter,
            // optional parameters
            IBuildLogger logs = null,
            Action checkAndThrowToCancel = null)
        {
            var streamsStep = new StreamsStep(databaseBuilder, viewManager, dataItemErrorReporter, logs, checkAndThrowToCancel);

            return databaseBuilder.RequiresFinancialDatabaseLoadOptimisation()
                ? (IStreamsStep)new StreamsStepStagingTablesDecorator(streamsStep, databaseBuilder)
                : streamsStep;
        }

        public bool? HasDataWarnings { get; private set; }

        private IDataItemViewManager ViewManager { get; }

        private IDataItemErrorReporter DataItemErrorReporter { get; }

        protected override void ExecuteStepImplementation()
        {
            // The table is created outside the try, so a failure here is not logged with a stream
            // title.
            var createQuantaStep = new CreateQuantaTableStep(DatabaseBuilder, DefaultLogs, CheckAndThrowToCancel);
            createQuantaStep.Execute();

            var streamTitleForErrorReporting = default(string);
            var hasDataWarnings = false;
            try {


                foreach (var stream in DatabaseBuilder.Project.Streams)
                {
                    // Updated before each load so a failure is reported against the stream being
                    // loaded.
                    streamTitleForErrorReporting = stream.Title;

                    var loadQuantaStep = new LoadQuantaStep(stream, DatabaseBuilder, ViewManager, DataItemErrorReporter, DefaultLogs, CheckAndThrowToCancel);
                    loadQuantaStep.Execute();

                    // A load that leaves HasDataWarnings null does not change the result, and any
                    // true makes the step's flag true: false, null, true gives true.
                    if (loadQuantaStep.HasDataWarnings.HasValue) hasDataWarnings |= loadQuantaStep.HasDataWarnings.Value;
                }
            }
            catch (Exception ex) {
                StepSummaryLog = new LogEntry("ERROR", "Error populating the quanta table with stream.", streamTitleForErrorReporting, exception: ex);

                throw;
            }

            StepSummaryLog = new LogEntry("BUILD", "Stream", "{0} taken to create and load Streams.", null);
            // Set only on success; if any stream fails, the exception is rethrown and
            // HasDataWarnings stays null.
            HasDataWarnings = hasDataWarnings;
        }
    }
}
