/*
 * Drives the dimension part of the build in phases. It creates every entity table, then loads and
 * maps non-parent dimensions from each stream and from their parent dimension. Next it loads and
 * maps parent dimensions from each stream, counts every entity table, and optionally suppresses
 * small dimensions. Each phase has its own try/catch that sets an error summary and rethrows,
 * wrapping SQL timeouts with context that names the item last being worked on. The OR of all Map
 * results is published through HasDataWarnings only after every phase succeeds.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models.Project;
using Shared;
using Shared.Extensions;
using Shared.Sql;
using System;
using System.Diagnostics;
using System.Linq;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal class DimensionsStep : AbstractBuildStep
    {
        // This is the hack way to communicate validation state 
        // until build steps are converted to a single class. 
        public bool? HasDataWarnings { get; private set; }

        private IDataItemViewManager ViewManager { get; }
        private IDataItemErrorReporter DataItemErrorReporter { get; }
        private IDimensionSuppressionStep DimensionSuppressionStep { get; }
        private ICreateDimensionTableStep CreateDimensionTableStep { get; }

        public DimensionsStep(
            IDatabaseBuilder databaseBuilder,
            IDataItemViewManager viewManager,
            IDataItemErrorReporter dataItemErrorReporter,
            IDimensionSuppressionStep dimensionSuppressionStep,
            ICreateDimensionTableStep createDimensionTableStep,
            IBuildLogger? logs = null,
            Action? checkAndThrowToCancel = null
        ) : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
            ViewManager = viewManager;
            DataItemErrorReporter = dataItemErrorReporter;

            DimensionSuppressionStep = dimensionSuppressionStep;
            CreateDimensionTableStep = createDimensionTableStep;
        }

        protected override void ExecuteStepImplementation()
        {
            // name holds the dimension or stream title most recently touched, so error entries and
            // timeout context point at the failing item; it is not reset between phases.
            var name = (string?)null;
            var hasDataWarnings = false;

            try
            {

                // Create
                foreach (Dimension dimension in DatabaseBuilder.Project.Dimensions)
                {
                    name = dimension.Title;
                    // One shared table step is pointed at each dimension in turn before it runs.
                    CreateDimensionTableStep.SetDimension(dimension).Execute();
                }
            }
            catch (Exception ex)
            {
                StepSummaryLog = new LogEntry("ERROR", "Error creating the dimension tables.", name, exception: ex);
                // Timeouts are rethrown with added context; any other exception is rethrown
                // unchanged.
                if (ex is Shared.Sql.SqlTimeoutException sqlEx)
                {
                    throw sqlEx.WithContext($"creating '{name}' dimension table");
                }
                throw;
            }

            try
            {
                // Load
                foreach (Dimension dimension in DatabaseBuilder.Project.Dimensions.Where(d => !d.IsParent))
                {
                    foreach (Stream stream in DatabaseBuilder.Project.Streams.Where(s => !IsCashFlowStream(s)))
                    {
                        name = stream.Title;

                        DefaultLogs.Log(new LogEntry("INFO", "Dimension", $@"'{dimension.Title}' dimension is being loaded from '{stream.Title}' stream."));
                        var loadStreamStopwatch = Stopwatch.StartNew();
                        dimension.PopulateEntityTableFromStream(stream, DatabaseBuilder, ViewManager);
                        DefaultLogs.Log(new LogEntry("INFO", "Dimension", $@"{loadStreamStopwatch.Elapsed.ToHHMMSS()} taken to load dimension '{dimension.Title}' from '{stream.Title}' stream."));
                    }

                    name = dimension.Title;
                    // The flag stays true once any Map returns true; for example, false, true,
                    // false gives true.
                    hasDataWarnings |= dimension.Map(DatabaseBuilder.Project, DatabaseBuilder, DefaultLogs, ViewManager, DataItemErrorReporter);

                    DefaultLogs.Log(new LogEntry("INFO", "Dimension", $@"'{dimension.Title}' dimension is being loaded from '{dimension.ParentDimension.Title}' dimension."));
                    var loadParentStopwatch = Stopwatch.StartNew();
                    dimension.PopulateEntityTableFromParentDimension(DatabaseBuilder, ViewManager);
                    DefaultLogs.Log(new LogEntry("INFO", "Dimension", $@"{loadParentStopwatch.Elapsed.ToHHMMSS()} taken to load dimension '{dimension.Title}' from '{dimension.ParentDimension.Title}' dimension."));
                }
            }
            catch (Exception ex)
            {
                StepSummaryLog = new LogEntry("ERROR", "Error loading child dimension tables.", name, exception: ex);
                if (ex is Shared.Sql.SqlTimeoutException sqlEx)
                {
                    throw sqlEx.WithContext($"loading '{name}' child dimension table");
                }
                throw;
            }

            try
            {
                // Finish Load (complete any parent mappings)
                foreach (Dimension dimension in DatabaseBuilder.Project.Dimensions.Where(d => d.IsParent))
                {
                    foreach (Stream stream in DatabaseBuilder.Project.Streams.Where(s => !IsCashFlowStream(s)))
                    {
                        name = stream.Title;

                        DefaultLogs.Log(new LogEntry("INFO", "Dimension", $@"'{dimension.Title}' dimension is being loaded from '{stream.Title}' stream."));
                        var loadStreamStopwatch = Stopwatch.StartNew();
                        dimension.PopulateEntityTableFromStream(stream, DatabaseBuilder, ViewManager);
                        DefaultLogs.Log(new LogEntry("INFO", "Dimension", $@"{loadStreamStopwatch.Elapsed.ToHHMMSS()} taken to load dimension '{dimension.Title}' from '{stream.Title}' stream."));
                    }

                    name = dimension.Title;
                    hasDataWarnings |= dimension.Map(DatabaseBuilder.Project, DatabaseBuilder, DefaultLogs, ViewManager, DataItemErrorReporter);
                }
            }
            catch (Exception ex)
            {
                StepSummaryLog = new LogEntry("ERROR", "Error loading parent dimension tables.", name, exception: ex);
                if (ex is Shared.Sql.SqlTimeoutException sqlEx)
                {
                    throw sqlEx.WithContext($"loading '{name}' dimension table");
                }
                throw;
            }

            // Counting comes after all loading, so each count includes the placeholder row added
            // at table creation; the suppression threshold reads these counts.
            foreach (Dimension dimension in DatabaseBuilder.Project.Dimensions)
            {
                try
                {
                    dimension.EntityCount = DatabaseBuilder.BuildDbConnection.Integer($@"select count(*) from [Entity_{dimension.BuildID}]", DatabaseBuilder.SqlCommandTimeoutTimeSpan);
                }
                catch (Exception ex)
                {
                    StepSummaryLog = new LogEntry("ERROR", "Dimension", "Error loading entity count for " + dimension.Title + " dimension.", exception: ex);
                    if (ex is Shared.Sql.SqlTimeoutException sqlEx)
                    {
                        throw sqlEx.WithContext($"getting '{dimension.Title}' dimension count");
                    }
                    throw;
                }
            }

            // Suppression runs only when the project requests it and the database is not a finance
            // database.
            if (DatabaseBuilder.Project.SuppressEmptyDimensionsAndStreams && !DatabaseBuilder.IsFinanceDatabase)
            {
                SuppressDimensions();
            }

            // The success summary is set only after every phase, including optional suppression,
            // has completed.
            StepSummaryLog = new LogEntry("BUILD", "Dimension", @"{0} taken to create and load Dimensions.");

            // When any phase throws, this line is skipped and HasDataWarnings keeps its earlier
            // value, which is null on a new instance.
            HasDataWarnings = hasDataWarnings;
        }

        private void SuppressDimensions()
        {
            try
            {
                DimensionSuppressionStep.Execute();
            }
            catch (Exception ex)
            {
                StepSummaryLog = new LogEntry("ERROR", "Dimension", "Error suppressing dimensions.", exception: ex);
                if (ex is Shared.Sql.SqlTimeoutException sqlEx)
                {
                    throw sqlEx.WithContext($"suppressing dimensions");
                }
                throw;
            }
        }

        private bool IsCashFlowStream(Stream stream)
        {
            // The title match is exact and case-sensitive, and applies only in finance databases;
            // elsewhere a stream with this title is loaded like any other.
            return DatabaseBuilder.IsFinanceDatabase && stream.Title == "Cash Flow";
        }
    }
}
