/*
 * Loads one stream's data into the quanta table by calling the stream's Map with the project, the
 * builder, the logs, the view manager and the error reporter. It keeps Map's result as the
 * warnings flag. On failure it records an error summary naming the stream and rethrows; SQL
 * timeouts are rethrown with added context first.
 */
using Dorlavex.ETL;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models.Project;
using Shared.Sql;
using System;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{

    internal class LoadQuantaStep : AbstractBuildStep
    {
        #region Private Fields

        /// <summary>
        /// The stream is set once in the constructor and is the only stream this step loads.
        /// </summary>
        private Stream TheStream;

        #endregion Private Fields

        #region Public Constructors

        public LoadQuantaStep(
            Stream stream,
            IDatabaseBuilder databaseBuilder,
            IDataItemViewManager viewManager,
            IDataItemErrorReporter dataItemErrorReporter,
            IBuildLogger? logs = null,
            Action? checkAndThrowToCancel = null) : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
            TheStream = stream;
            ViewManager = viewManager;
            DataItemErrorReporter = dataItemErrorReporter;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Null until Map returns without throwing; after that it holds Map's boolean result.
        /// </summary>
        public bool? HasDataWarnings { get; private set; }

        #endregion Public Properties

        #region Private Properties

        private IDataItemViewManager ViewManager { get; }
        private IDataItemErrorReporter DataItemErrorReporter { get; }

        #endregion Private Properties

        #region Protected Methods

        protected override void ExecuteStepImplementation()
        {
            try
            {
                HasDataWarnings = TheStream.Map(DatabaseBuilder.Project, this.DatabaseBuilder, this.DefaultLogs, ViewManager, DataItemErrorReporter);
            }
            catch (Exception ex)
            {
                // The summary is set before rethrowing, so the failure log carries the stream's
                // title.
                this.StepSummaryLog = new LogEntry("ERROR", "Error populating the quanta table with stream.", TheStream.Title, null, ex);
                if (ex is SqlTimeoutException timeoutEx)
                {
                    // Timeouts are rethrown with context naming the stream. Every other exception
                    // is rethrown as is, keeping its stack trace.
                    throw timeoutEx.WithContext($"loading '{TheStream.Title}' stream into Quanta");
                }

                throw;
            }
        }

        #endregion Protected Methods
    }
}
