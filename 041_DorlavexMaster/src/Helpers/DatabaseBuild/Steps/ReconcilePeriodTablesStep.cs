/*
 * Fills each period index table with the distinct Moment values from dbo.QuantaB. Periods with a
 * negative id get an index from DATEDIFF against 1 January 2001, using the period name as the
 * datepart. Other periods look up the id of the Period row whose date range covers the moment, and
 * use 0 when no row matches. On success or failure the step records a summary.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using System;
using System.Linq;
using System.Threading;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{

    internal class ReconcilePeriodTablesStep : AbstractBuildStep
    {
        #region Public Constructors

        public ReconcilePeriodTablesStep(IDatabaseBuilder databaseBuilder, IBuildLogger? logs = null, Action? checkAndThrowToCancel = null)
            : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        protected override void ExecuteStepImplementation()
        {
            try
            {
                foreach (var period in DatabaseBuilder.Project.Periods)
                {
                    // A non-negative id gives PeriodIndex_<id>, and a negative one gives
                    // PeriodIndex_<name>. This matches the names from PeriodTablesStep only when
                    // Year, Month and Day carry negative ids and custom periods do not.
                    var tableName = $@"PeriodIndex_{(period.id >= 0 ? period.id.ToString() : period.name)}";

                    if (period.id < 0) // day/month/year build in period tables
                    {
                        // The period name is placed in the SQL as the DATEDIFF datepart, so it
                        // must be a valid datepart. Style 112 reads '20010101' as yyyymmdd.
                        // Example: for Month, a Moment of 15 March 2001 gives DATEDIFF(month,
                        // 2001-01-01, 2001-03-15) = 2.
                        DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand(@$"INSERT INTO {tableName} WITH (TABLOCK) (Moment, PeriodIndex) select distinct Moment, DATEDIFF({period.name}, CONVERT(datetime,'20010101',112), Moment) from dbo.QuantaB", CancellationToken.None, DatabaseBuilder.SqlCommandTimeoutTimeSpan);
                    }
                    else
                    {
                        // Adding 1 to the datetime EndAt adds one day, so a range ending on 31
                        // March includes moments on 31 March. The subquery must match at most one
                        // Period row per moment, or SQL Server raises an error. isnull turns no
                        // match into 0.
                        DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand(string.Format(@"INSERT INTO {0} WITH (TABLOCK) (Moment, PeriodIndex) select distinct Moment, isnull((select id from Period where PeriodTypeid = {1} and CONVERT(date, Moment) >= CONVERT(date, StartAt) and CONVERT(date, Moment) < CONVERT(date,EndAt+1) ), 0) from dbo.QuantaB", tableName, period.id), CancellationToken.None, DatabaseBuilder.SqlCommandTimeoutTimeSpan);
                    }
                }
            }
            catch (Exception ex)
            {
                this.StepSummaryLog = new LogEntry("ERROR", "Period Tables", "Error reconciling the period tables with QuantaB", null, ex);
                throw;
            }

            this.StepSummaryLog = new LogEntry("BUILD", "Period Tables", "Successfully reconciled the period tables with QuantaB");
        }

        #endregion Protected Methods
    }
}
