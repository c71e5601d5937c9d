/*
 * Creates the empty build database. Any existing database with the build name is dropped, default
 * max file sizes are optionally ensured, and data and log file specs are built. CREATE DATABASE is
 * then issued with up to five attempts. The new database is switched to simple recovery and forced
 * delayed durability, the Sql.Database script is run, primary keys are optionally added, and a
 * fixed list of tables is rebuilt with compression. The table-level ALTERs and rebuilds name
 * tables that must already exist after the script, so this order matters.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Helpers.DatabaseBuild.PhysicalDatabase;
using Dorlavex.Master.Models;
using Shared;
using Shared.GuidProvider;
using Shared.Sql;
using Shared.Sql.Connection;
using Shared.Units;
using System;
using System.Data.Common;
using System.Threading;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal class CreateDatabaseStep : AbstractBuildStep
    {
        private IGuidProvider GuidProvider { get; }
        /// <summary>
        /// Pause between failed CREATE DATABASE attempts; with five attempts the step sleeps at
        /// most four times this interval before giving up.
        /// </summary>
        private TimeSpan RetryInterval { get; }

        public CreateDatabaseStep(
            IDatabaseBuilder databaseBuilder,
            IGuidProvider guidProvider,
            TimeSpan retryInterval,
            IBuildLogger? logs = null,
            Action? checkAndThrowToCancel = null
        ) : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
            GuidProvider = guidProvider;
            RetryInterval = retryInterval;
        }

        protected override void ExecuteStepImplementation()
        {
            // The drop runs outside the try block, so a failure here propagates without setting
            // the error summary. The online state is read first because the drop call takes it as
            // a flag.
            if (DatabaseBuilder.SyncDbConnection.DatabaseExists(DatabaseBuilder.BuildDatabaseName))
            {
                var isOnline = DatabaseBuilder.SyncDbConnection.DatabaseExistsAndIsOnline(DatabaseBuilder.BuildDatabaseName);
                DatabaseBuilder.SyncDbConnection.DatabaseDrop(DatabaseBuilder.BuildDatabaseName, isOnline);
            }

            try
            {
                var hostEnvironment = new HostEnvironment(DatabaseBuilder.MasterDbConnection, DatabaseBuilder.SyncDbConnection);

                // The computed defaults come from the live database and are handed to the physical
                // settings before the file spec factory reads those settings.
                if (DatabaseBuilder.DatabaseFeatures.EnableMaxDBSize)
                {
                    var calculator = new DefaultMaxSizeCalculator(hostEnvironment);
                    InformationSize defaultMaxFilesizes = calculator.CalculateMaxSize(DatabaseBuilder.LiveDatabaseName);
                    DatabaseBuilder.PhysicalDatabaseSettings.EnsureMaxFileSizesExist(defaultMaxFilesizes);
                }

                var filespecFactory = new FilespecFactory(hostEnvironment, DatabaseBuilder.PhysicalDatabaseSettings, DatabaseBuilder.DatabaseFeatures, GuidProvider);

                Filespec dataFilespec = filespecFactory.GetDataFilespec(DatabaseBuilder.LiveDatabaseName, DatabaseBuilder.BuildDatabaseName);
                Filespec logFilespec = filespecFactory.GetLogFilespec(DatabaseBuilder.LiveDatabaseName, DatabaseBuilder.BuildDatabaseName);

                // Both file specs are derived from the live and build names, and the build name is
                // placed inside brackets as-is.
                string sql = $"CREATE DATABASE [{DatabaseBuilder.BuildDatabaseName}] ON {dataFilespec.SQL} LOG ON {logFilespec.SQL};";

                // Attempt 1 to 5: a success breaks out, a failure on attempts 1 to 4 sleeps and
                // retries, and a failure on attempt 5 rethrows. For example, two failures followed
                // by a success cost two sleeps.
                for (int i = 1; i <= 5; i++)
                {
                    try
                    {
                        DatabaseBuilder.SyncDbConnection.ExecuteSqlCommand(sql);
                        break;
                    }
                    catch (Exception)
                    {
                        if (i == 5) throw;
                        Thread.Sleep(RetryInterval);
                    }
                }

                // Every command that follows runs on the build connection after it has been
                // switched to the new database.
                IWrappedSqlConnection newDatabase = DatabaseBuilder.BuildDbConnection;

                newDatabase.ChangeDatabaseAndOpen(DatabaseBuilder.BuildDatabaseName);
                // Both settings are applied straight after creation, so they cover everything the
                // script and later steps write.
                newDatabase.ExecuteSqlCommand($"ALTER DATABASE [{DatabaseBuilder.BuildDatabaseName}] SET RECOVERY SIMPLE");
                newDatabase.ExecuteSqlCommand($"ALTER DATABASE [{DatabaseBuilder.BuildDatabaseName}] SET DELAYED_DURABILITY = FORCED WITH NO_WAIT");

                newDatabase.ExecuteScript(Sql.Database);

                if (DatabaseBuilder.DatabaseFeatures.EnableDatabaseClusteredIndexing)
                {
                    // The column is made NOT NULL first because SQL Server will not add a primary
                    // key over a nullable column.
                    newDatabase.ExecuteSqlCommand("ALTER TABLE [Options] ALTER COLUMN ID nvarchar(50) NOT NULL");
                    newDatabase.ExecuteSqlCommand("ALTER TABLE [Options] ADD PRIMARY KEY (ID)");
                    newDatabase.ExecuteSqlCommand("ALTER TABLE [AdditionalDimensionsForCustomStatements] ADD [ID] int identity(1,1) primary key not null");
                }

                // Each named table must exist after the script has run, or its rebuild fails and
                // the whole step fails.
                EnforceTableCompression(newDatabase, DatabaseBuilder.DatabaseFeatures, new[]
                {
                    "Warning",
                    "Log",
                    "Branch",
                    "CategoryType",
                    "Scalar",
                    "Functions",
                    "Streams",
                    "StreamDimension",
                    "StreamMeasure",
                    "PeriodType",
                    "Period",
                    "QuantaCategoryHeader",
                    "Options",
                    "AdditionalDimensionsForCustomStatements",
                });

                StepSummaryLog = new LogEntry("BUILD", "Database", "{0} taken to create database.");
            }
            catch (Exception ex)
            {
                StepSummaryLog = new LogEntry("ERROR", "Database creation failed", exception: ex);
                throw;
            }
        }

        /// <summary>
        /// Issues one rebuild per table, in the order given, using the ancillary compression type;
        /// an empty list issues nothing.
        /// </summary>
        private void EnforceTableCompression(IWrappedSqlConnection sqlConnection, DatabaseFeatures databaseFeatures, params string[] tables)
        {
            foreach (string table in tables)
            {
                sqlConnection.ExecuteSqlCommand($"ALTER TABLE [{table}] REBUILD PARTITION = ALL WITH (DATA_COMPRESSION = {databaseFeatures.DataCompressionTypeAncillaryTables})");
            }
        }
    }
}
