/*
 * Produces one JSON feature line for a database. It opens a sync SQL connection, builds design,
 * sync and custom-action metric generators from the project and the inputs stored at construction,
 * and passes them through DatabaseETLFeaturesLogBuilder. The finished log is serialized with
 * Json.NET and written at Info level.
 */
using System;
using System.Collections.Generic;
using NLog;
using Newtonsoft.Json;
using Dorlavex.Identity;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Sync.CrossRuntime.WebApi;

namespace Dorlavex.Master.Loggers.DatabaseETLFeatures
{
    public class DatabaseETLFeaturesLogger
    {
        /// <summary>
        /// The logger is named after the log type's full name rather than this class. NLog rules
        /// can then route the JSON feature lines separately from other output.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(DatabaseETLFeaturesLog).FullName);

        /// <summary>
        /// Stores the inputs as given; nothing is checked or enumerated here. The two delegates
        /// take a database ID and are called once per Log call.
        /// </summary>
        public DatabaseETLFeaturesLogger(IEnumerable<SourceDto> sources, IEnumerable<ItemDto> items,
            IEnumerable<SyncScript> syncScripts, IEnumerable<CustomActionSummary> customActions,
            IEnumerable<SyncScriptLog> syncScriptLogs, Func<int, bool> getABSwapValue, Func<int, bool> getIsRebatesSource,
            IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory,
            IOrganisationDatabases organisationDatabases)
        {
            Sources = sources;
            Items = items;
            SyncScripts = syncScripts;
            CustomActions = customActions;
            SyncScriptLogs = syncScriptLogs;
            GetABSwapValue = getABSwapValue;
            GetIsRebatesSource = getIsRebatesSource;
            SyncSqlConnectionFactory = syncSqlConnectionFactory;
            OrganisationDatabases = organisationDatabases;
        }

        private IEnumerable<CustomActionSummary> CustomActions { get; }
        private Func<int, bool> GetABSwapValue { get; }
        private Func<int, bool> GetIsRebatesSource { get; }
        private IEnumerable<ItemDto> Items { get; }
        private IOrganisationDatabases OrganisationDatabases { get; }
        private IEnumerable<SourceDto> Sources { get; }
        private IEnumerable<SyncScriptLog> SyncScriptLogs { get; }
        private IEnumerable<SyncScript> SyncScripts { get; }
        private IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; }

        public void Log(Models.Database database, Project project)
        {
            // The sync generator receives this connection, so CreateLog must run inside the using
            // block. The connection is disposed only after the line has been serialized and
            // written.
            using (var sqlConnection = SyncSqlConnectionFactory.CreateSqlConnection())
            {
                var designMetricsGenerator = new DesignMetricsGenerator(project);
                var designSyncMetricsGenerator = new DesignSyncMetricsGenerator(designMetricsGenerator,
                    Sources, Items, SyncScripts, SyncScriptLogs, sqlConnection, OrganisationDatabases);
                var customActionsMetricsGenerator = new CustomActionsMetricsGenerator(CustomActions);
                var log = CreateLog(database, designMetricsGenerator, designSyncMetricsGenerator,
                    customActionsMetricsGenerator);

                // Serialization happens before Info is called. The metrics are gathered and
                // serialized even if NLog has Info disabled for this logger.
                Logger.Info(JsonConvert.SerializeObject(log));
            }
        }

        /// <summary>
        /// Takes generator interfaces rather than building them, so code in the same assembly can
        /// supply other implementations. WithModel runs first and dereferences database. Exceptions
        /// from the design or custom-action generators, or from either delegate, propagate out;
        /// only sync failures are absorbed by the builder.
        /// </summary>
        internal DatabaseETLFeaturesLog CreateLog(Models.Database database, IDesignMetricsGenerator designMetricsGenerator,
            IDesignSyncMetricsGenerator designSyncMetricsGenerator,
            ICustomActionsMetricsGenerator customActionsMetricsGenerator)
        {
            return new DatabaseETLFeaturesLogBuilder()
                .WithModel(database)
                .WithUsingABSwap(GetABSwapValue(database.ID))
                .WithDesignMetrics(designMetricsGenerator)
                .WithDesignSyncMetrics(designSyncMetricsGenerator)
                .WithCustomActionsMetrics(customActionsMetricsGenerator)
                .WithIsRebatesSource(GetIsRebatesSource(database.ID))
                .Build();
        }
    }
}
