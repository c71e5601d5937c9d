/*
 * Writes the project's period types to [PeriodType], skipping periods whose depth is -1. Year,
 * Month and Day update existing rows by name. Any other period is inserted as a new row; its
 * identity is stored as period.id, and its period tables are then filled by CustomPeriodPopulator
 * using the master database name. PeriodTablesStep and ReconcilePeriodTablesStep later read
 * period.id to name and fill the tables of custom periods.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Shared.Extensions;
using Shared.Sql.Connection;
using System;
using System.Data.SqlClient;
using System.Linq;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{

    internal class PeriodMetadataStep : AbstractBuildStep
    {
        #region Public Constructors

        public PeriodMetadataStep(IDatabaseBuilder databaseBuilder, IBuildLogger? logs = null, Action? checkAndThrowToCancel = null)
            : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        protected override void ExecuteStepImplementation()
        {
            // This is declared outside the try so the catch can name the period being processed.
            string periodName = null;

            try
            {
                var wrappedConnection = DatabaseBuilder.BuildDbConnection;

                // Periods with depth -1 are neither updated nor inserted here.
                foreach (var period in DatabaseBuilder.Project.Periods.Where(x => x.depth != -1))
                {
                    periodName = period.name;
                    // The built-in names are updated, not inserted, so their rows must already
                    // exist; if a row is missing, the update changes nothing. These periods do not
                    // get their id assigned in this step.
                    if (period.name.EqualsOneOf("Year", "Month", "Day"))
                    {
                        wrappedConnection.ExecuteSqlCommand("update [PeriodType] set Depth = @depth, Moving = @moving, PeriodQty = @qty where Name = @name",
                                                            new SqlParameter("@name", period.name),
                                                            new SqlParameter("@depth", period.depth),
                                                            new SqlParameter("@moving", period.moving),
                                                            new SqlParameter("@qty", period.quantity));
                    }
                    else
                    {
                        // The insert and the identity select share one command, and the returned
                        // id becomes the period's id.
                        period.id = wrappedConnection.Integer("insert into [PeriodType] (Name, Depth, Moving, PeriodQty) values (@name, @depth, @moving, @qty); select convert(int, @@identity);",
                                                              new SqlParameter("@name", period.name),
                                                              new SqlParameter("@depth", period.depth),
                                                              new SqlParameter("@moving", period.moving),
                                                              new SqlParameter("@qty", period.quantity));
                        // populate the period tables
                        new CustomPeriodPopulator(wrappedConnection, DatabaseBuilder.MasterDbConnection.DatabaseName).Populate(period);
                    }
                }
            }
            catch (Exception ex)
            {
                this.StepSummaryLog = new LogEntry("ERROR", "Error loading period metadata.", periodName, null, ex);
                throw;
            }
        }

        #endregion Protected Methods
    }
}
