/*
 * Creates one index table per project period, with Moment datetime and PeriodIndex int columns.
 * Each table uses the compression type set in the database features and gets a unique clustered
 * index on Moment. The table suffix is the name for Year, Month and Day and the numeric id
 * otherwise. For example, the tables are PeriodIndex_Month or PeriodIndex_7.
 */
using Dorlavex.Constants.ETL;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Shared.Extensions;
using System;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{

    internal class PeriodTablesStep : AbstractBuildStep
    {
        #region Public Constructors

        public PeriodTablesStep(IDatabaseBuilder databaseBuilder, IBuildLogger? logs = null, Action? checkAndThrowToCancel = null)
            : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        protected override void ExecuteStepImplementation()
        {
            try
            {
                var databaseBuilder = DatabaseBuilder;

                // This covers every period in the project, including those with depth -1 that
                // PeriodMetadataStep skips.
                foreach (var period in databaseBuilder.Project.Periods)
                {
                    var tableComment = period.name.EqualsOneOf("Year", "Month", "Day") ? period.name : period.id.ToString();
                    databaseBuilder.BuildDbConnection.ExecuteSqlCommand($"create table [PeriodIndex_{tableComment}] ( Moment datetime, PeriodIndex int ) with (data_compression = {databaseBuilder.DatabaseFeatures.DataCompressionTypeAncillaryTables.ToStringLower()})");
                    // Because the index is unique, each Moment can appear only once per table, so
                    // any insert into these tables must supply distinct moments.
                    databaseBuilder.BuildDbConnection.ExecuteSqlCommand($"create unique clustered index PK_PeriodIndex_{tableComment} on PeriodIndex_{tableComment} (Moment)");
                }
            }
            catch (Exception ex)
            {
                this.StepSummaryLog = new LogEntry("ERROR", "Error creating the period index tables.", null, null, ex);
                throw;
            }
        }

        #endregion Protected Methods
    }
}
