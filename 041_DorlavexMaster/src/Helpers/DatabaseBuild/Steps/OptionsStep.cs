/*
 * Fills the build database's Options table with the project's own options plus build details, and
 * decides the database type that is stored on the builder. The type starts as Financial or
 * Default, becomes Search when the streams hold too few transactions, or Single when there is one
 * depth-3 period with one distinct value in Quanta. All options are then inserted in one
 * parameterised statement; any failure records an error log and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Newtonsoft.Json;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Json;
using Shared.Extensions;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal class OptionsStep : AbstractBuildStep
    {
        public OptionsStep(IDatabaseBuilder databaseBuilder, IBuildLogger logs = null,
            Action checkAndThrowToCancel = null) : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        protected override void ExecuteStepImplementation()
        {
            try
            {
                var vacuumVersion = System.Reflection.Assembly.GetExecutingAssembly()?.GetName().Version.ToString();
                var dbType = DatabaseBuilder.IsFinanceDatabase ? "Financial" : "Default";
                var projectVersion = JsonConvert.SerializeObject(DatabaseBuilder.Project,
                    new JsonSerializerSettings {ContractResolver = BuiltProjectContractResolver.Instance});
                // Collection initializer entries go through Add, so a project option already using
                // one of these keys throws ArgumentException.
                var options = new Dictionary<string, string>(DatabaseBuilder.Project.Options)
                {
                    {"BuildID", DatabaseBuilder.BuildID.ToString()},
                    {"IsReady", "1"},
                    {"VacuumVersion", vacuumVersion},
                    {"DisplayName", DatabaseBuilder.DatabaseTitle},
                    {"ModifiedOn", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss")},
                    {"IsFinance", DatabaseBuilder.IsFinanceDatabase.ToString()},
                    {"ProjectVersion", projectVersion}
                };

                var transactionSum = DatabaseBuilder.BuildDbConnection.IntegerOrDefault(
                    $"select sum(TransactionCount) from [Streams]", timeout: DatabaseBuilder.SqlCommandTimeoutTimeSpan);

                switch (transactionSum)
                {
                    // Only a sum above 1 reaches the period check; any other value, 1 included,
                    // falls to the default and marks a search database.
                    case > 1:
                    {
                        if (DatabaseBuilder.Project.Periods.Where(x => x.depth == 3).Count() == 1)
                        {
                            var period = DatabaseBuilder.Project.Periods.Where(x => x.depth == 3).First();
                            // The Quanta column is Period_ plus the name for Day, Month or Year,
                            // else plus the ID: a depth-3 period named Week with ID 7 gives
                            // Period_7.
                            var periodReference = (period.name.EqualsOneOf("Day", "Month", "Year")) ? period.name : period.id.ToString();

                            var tableName = $"Period_{periodReference}";

                            // One distinct value means all rows with a non-null period share the
                            // same one, since count(distinct) ignores nulls.
                            if (DatabaseBuilder.BuildDbConnection.Integer(
                                    $"select count(distinct [{tableName}]) from [Quanta]",
                                    timeout: DatabaseBuilder.SqlCommandTimeoutTimeSpan) == 1)
                            {
                                dbType = "Single";
                                options.Add("IsSingle", "True");
                                DefaultLogs.Log(
                                    new LogEntry("INFO", "Options", "Single period database: True"), true);
                            }
                        }

                        break;
                    }
                    default:
                    {
                        dbType = "Search";
                        options.Add("IsSearch", "True");
                        DefaultLogs.Log(new LogEntry("INFO", "Options", "Search database: True"), true);
                        break;
                    }
                }


                DatabaseBuilder.DatabaseType = dbType;

                // Builds one VALUES row per option with numbered parameters: three options give
                // (@key0, @value0), (@key1, @value1), (@key2, @value2), and the parameter list
                // below numbers the options in the same order. Null values are sent as empty
                // strings.
                var sql = "INSERT INTO [Options] ([ID], [Value]) VALUES " +
                          Enumerable.Range(0, options.Count).Select(i => $"(@key{i}, @value{i})").Join(", ");
                var parameters = options.SelectMany((kv, i) => new List<SqlParameter>
                {
                    new SqlParameter($"key{i}", kv.Key), new SqlParameter($"value{i}", kv.Value ?? string.Empty)
                });

                DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand(sql, parameters.ToArray());
                StepSummaryLog = new LogEntry("INFO", "Options", "{0} taken to load Options.");
            }
            catch (Exception ex)
            {
                StepSummaryLog = new LogEntry("ERROR", "Options", "Error populating options.", exception: ex);
                throw;
            }
        }
    }
}
