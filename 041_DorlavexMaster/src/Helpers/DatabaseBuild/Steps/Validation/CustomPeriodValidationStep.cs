/*
 * Fails the build when a custom period used by the project has no rows in the master database's
 * custom period tables. Each period with a non-negative id is checked by counting [CustomPeriod]
 * rows joined to [CustomPeriodType] by name. The first empty one throws, and the catch logs an
 * ERROR with that period's name and rethrows.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.Validation
{
    [ExcludeFromCodeCoverage]
    internal class CustomPeriodValidationStep : AbstractBuildStep
    {
        public CustomPeriodValidationStep(
            IDatabaseBuilder databaseBuilder,
            IBuildLogger logs = null,
            Action checkAndThrowToCancel = null) : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        protected override void ExecuteStepImplementation()
        {
            var perioNameForErrorReporting = default(string);

            try
            {
                foreach (var customPeriod in DatabaseBuilder.Project.Periods.Where(x => x.id >= 0))
                {
                    perioNameForErrorReporting = customPeriod.name;

                    // The master database name qualifies the tables, so the query runs on the
                    // build connection; single quotes in the period name are doubled so it stays
                    // one string literal, and a null name is sent as an empty name.
                    var queryString = "select count(*) from [" + DatabaseBuilder.MasterDbConnection.DatabaseName +
                                      "]..[CustomPeriod] cPeriod, [" + DatabaseBuilder.MasterDbConnection.DatabaseName +
                                      "]..[CustomPeriodType] cType where cType.[Name] = '" + (customPeriod.name ?? string.Empty).Replace("'", "''") +
                                      "' and cType.[ID] = cPeriod.[CustomPeriodTypeID] ";

                    // The count query may run for up to 3600 seconds, one hour.
                    if (DatabaseBuilder.BuildDbConnection
                        .Integer(queryString, TimeSpan.FromSeconds(3600)) == 0)
                    {
                        throw new Exception("Custom period type '" + customPeriod.name + "' contains no rows.");
                    }
                }

            }
            catch (Exception ex)
            {
                StepSummaryLog = new LogEntry("ERROR", "Validation", perioNameForErrorReporting, exception: ex);
                throw;
            }
        }
    }
}
