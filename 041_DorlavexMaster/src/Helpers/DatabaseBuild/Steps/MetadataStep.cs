/*
 * Runs six metadata steps in a fixed order: dimensions, scalars, measures, streams, periods and
 * stream properties. All of them share this step's builder, logs and cancel callback. The order
 * matters where a later step reads what an earlier one set. For example, ScalarMetadataStep may
 * add a placeholder measure, which MeasureMetadataStep then inserts.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using System;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{

    internal class MetadataStep : AbstractBuildStep
    {
        #region Public Constructors

        public MetadataStep(IDatabaseBuilder databaseBuilder, IBuildLogger? logs = null, Action? checkAndThrowToCancel = null)
            : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        protected override void ExecuteStepImplementation()
        {
            new DimensionMetadataStep(DatabaseBuilder, DefaultLogs, CheckAndThrowToCancel).Execute();
            new ScalarMetadataStep(DatabaseBuilder, DefaultLogs, CheckAndThrowToCancel).Execute();
            new MeasureMetadataStep(DatabaseBuilder, DefaultLogs, CheckAndThrowToCancel).Execute();
            new StreamMetadataStep(DatabaseBuilder, DefaultLogs, CheckAndThrowToCancel).Execute();
            new PeriodMetadataStep(DatabaseBuilder, DefaultLogs, CheckAndThrowToCancel).Execute();
            new StreamPropertyMetadataStep(DatabaseBuilder, DefaultLogs, CheckAndThrowToCancel).Execute();
            // The {0} placeholder is not filled here; the text is stored as given.
            this.StepSummaryLog = new LogEntry("BUILD", "Metadata", "{0} taken to load Metadata.");
        }

        #endregion Protected Methods
    }
}
