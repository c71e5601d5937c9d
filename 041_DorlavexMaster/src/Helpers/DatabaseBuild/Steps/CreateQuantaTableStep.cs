/*
 * Builds and runs the CREATE TABLE statements for the quanta table. Column definitions come from
 * the project's periods, dimensions, non-scalar measures and properties, and are joined into one
 * statement that uses the quanta compression type. Execution creates [Quanta] and then an
 * identical [QuantaB] made by text substitution. Two public static methods expose the same SQL to
 * other callers: one for the main table, which may include an identity key, and one for a
 * real-time staging table, which never does.
 */
using Dorlavex.Master.Extensions;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using static Dorlavex.Database.Constants;
using Dorlavex.Constants.ETL;
using Shared;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal class CreateQuantaTableStep : AbstractBuildStep
    {
        public CreateQuantaTableStep(
            IDatabaseBuilder databaseBuilder,
            IBuildLogger? logs = null,
            Action? checkAndThrowToCancel = null
        ) : base(databaseBuilder, logs, checkAndThrowToCancel) { }

        /// <summary>
        /// Staging SQL omits the identity column whatever the feature flags are.
        /// </summary>
        public static string GetCreateRealTimeStagingTableSQL(IDatabaseBuilder databaseBuilder, string quantaTableName)
        {
            List<string> columns = GetColumnDefinitions(databaseBuilder, false);
            return GetQuantaCreateTableSQL(databaseBuilder, quantaTableName, columns);
        }

        public static string GetCreateTableSQL(IDatabaseBuilder databaseBuilder, string quantaTableName = "[Quanta]")
        {
            // The identity column is added only when clustered indexing is on and the project's
            // build index type is not ColumnStore. For example, clustered indexing on with
            // ColumnStore gives no ID column.
            bool includeIdentityColumn = databaseBuilder.DatabaseFeatures.EnableDatabaseClusteredIndexing
                && !IsColumnStoreIndexingEnabled(databaseBuilder.Project, databaseBuilder.DatabaseFeatures);
            return GetQuantaCreateTableSQL(databaseBuilder, quantaTableName, GetColumnDefinitions(databaseBuilder, includeIdentityColumn));
        }

        protected override void ExecuteStepImplementation()
        {
            // message is never assigned, so the error entry receives null for it.
            var message = (string?)null;
            try
            {
                var sql = GetCreateTableSQL(DatabaseBuilder);

                DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand(sql);
                // QuantaB is made by replacing "[Quanta]" in the SQL, which relies on the default
                // table name having been used just above.
                DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand(sql.Replace("[Quanta]", "[QuantaB]"));
            }
            catch (Exception ex)
            {
                StepSummaryLog = new LogEntry("ERROR", "Error creating the quanta table.", message, exception: ex);
                throw;
            }
        }

        /// <summary>
        /// Columns come in a fixed order: optional ID, StreamsID, Moment, one smallint per period,
        /// one Branch_ int per dimension in BuildID order, one Scalar_ float per non-scalar
        /// measure, and one TranCat_ per property in Position order.
        /// </summary>
        private static List<string> GetColumnDefinitions(IDatabaseBuilder databaseBuilder, bool includeIdentityColumn)
        {
            var project = databaseBuilder.Project;
            List<string> columns = new List<string>();

            if (includeIdentityColumn)
                columns.Add($@"[ID] int identity(1,1) not null primary key");

            columns.Add($@"[StreamsID] tinyint not null");
            columns.Add($@"[Moment] datetime not null");

            foreach (Period period in project.Periods)
                if ((period.name.EqualsOneOf("Year", "Month", "Day")))
                    columns.Add($@"[Period_{period.name}] smallint not null");
                else
                    columns.Add($@"[Period_{period.id}] smallint not null");

            foreach (var dimension in project.Dimensions.OrderBy(x => x.BuildID))
                columns.Add($@"[Branch_{dimension.BuildID}] int not null default(0)");

            foreach (Measure measure in project.Measures.Where(x => x.IsScalar == false))
                columns.Add($@"[Scalar_{measure.BuildID}] float not null default(0)");

            foreach (Property prop in project.Properties.OrderBy(p => p.Position))
                columns.Add($@"[TranCat_{prop.BuildID}] {prop.PropType.SqlType()}");

            return columns;
        }

        private static string GetQuantaCreateTableSQL(
            IDatabaseBuilder databaseBuilder,
            string quantaTableName,
            List<string> columns)
        {
            // quantaTableName is inserted verbatim, so callers supply the brackets; the
            // compression type is lowercased.
            return $@"create table {quantaTableName} ({String.Join(", ", columns)}) with (data_compression = {databaseBuilder.DatabaseFeatures.DataCompressionTypeQuantaTables.ToStringLower()})";
        }

        private static bool IsColumnStoreIndexingEnabled(Project project, DatabaseFeatures databaseFeatures)
        {
            return project.GetBuildIndexType(databaseFeatures) == SummaryType.ColumnStore;
        }
    }
}
