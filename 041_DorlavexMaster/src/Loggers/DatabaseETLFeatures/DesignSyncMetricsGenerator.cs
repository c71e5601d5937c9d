/*
 * Computes metrics that link a project's design to its sync setup: the sources, items and sync
 * scripts given to the constructor, plus views found by querying the sync database. Item and
 * source references come from the IDesignMetricsGenerator's GetAllItemMappings. View metrics share
 * two lazily built values: the project table names that are views in the sync schema, and, for
 * each such view, its leaf referenced SQL objects. Construction runs no SQL. Source lookups throw
 * when a mapping or item names a source ID that is missing from the supplied sources.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.Extensions;
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Linq;
using static Dorlavex.Master.Constants.MasterConstants.Designer;

namespace Dorlavex.Master.Loggers.DatabaseETLFeatures
{
    public class DesignSyncMetricsGenerator : IDesignSyncMetricsGenerator
    {
        public DesignSyncMetricsGenerator(IDesignMetricsGenerator designMetricsGenerator, IEnumerable<SourceDto> sources, IEnumerable<ItemDto> items, IEnumerable<SyncScript> syncScripts, IEnumerable<SyncScriptLog> syncScriptLogs, IWrappedSqlConnection syncSqlConnection, IOrganisationDatabases organisationDatabases)
        {
            DesignMetricsGenerator = designMetricsGenerator;
            Sources = sources;
            Items = items;
            SyncScripts = syncScripts;
            SyncScriptLogs = syncScriptLogs;
            SyncSqlConnection = syncSqlConnection;
            OrganisationDatabases = organisationDatabases;
            // Deferred so the SQL behind each value runs only if a view metric is asked for, and
            // then only once per instance.
            LazyReferencedViews = new Lazy<IEnumerable<string>>(GetReferencedViews);
            LazyViewDependencies = new Lazy<IDictionary<string, IEnumerable<SqlObject>>>(GetViewDependencies);
        }

        private IDesignMetricsGenerator DesignMetricsGenerator { get; }
        private IEnumerable<ItemDto> Items { get; }
        private Lazy<IEnumerable<string>> LazyReferencedViews { get; }
        private Lazy<IDictionary<string, IEnumerable<SqlObject>>> LazyViewDependencies { get; }
        private IOrganisationDatabases OrganisationDatabases { get; }
        private IEnumerable<string> ReferencedViews => LazyReferencedViews.Value;
        private IEnumerable<SourceDto> Sources { get; }
        private IEnumerable<SyncScript> SyncScripts { get; }
        private IEnumerable<SyncScriptLog> SyncScriptLogs { get; }
        private IWrappedSqlConnection SyncSqlConnection { get; }
        private IDictionary<string, IEnumerable<SqlObject>> ViewDependencies => LazyViewDependencies.Value;

        public int GetEnabledSyncScriptsCount()
        {
            return SyncScripts.Count(s => s.IsEnabled);
        }

        public int GetLastSevenDaysDistinctSyncScriptRunsCount()
        {
            // A script counts if its current JobStart or any of its logged runs falls within seven
            // days of DateTime.UtcNow, and each script ID counts once. Example: script 3 started
            // two days ago and has two logged runs, and script 5 was last logged ten days ago; the
            // result is 1.
            var sevenDaysAgo = DateTime.UtcNow.AddDays(-7);
            var runningScriptIDs = SyncScripts
                                    .Where(s => s.JobStart != null && s.JobStart >= sevenDaysAgo)
                                    .Select(s => s.ID);

            var loggedScriptRunIDs = SyncScriptLogs
                                        .Where(s => s.Start >= sevenDaysAgo)
                                        .Select(s => s.SyncScriptID);

            return runningScriptIDs.Union(loggedScriptRunIDs).Distinct().Count();
        }

        public int GetReferencedItemsCount()
        {
            // Distinct IDs, so an item mapped more than once in the design counts once.
            return DesignMetricsGenerator.GetAllItemMappings().Select(i => i.id).Distinct().Count();
        }

        public int GetReferencedSourcesCount()
        {
            return GetReferencedSourceIDs().Count();
        }

        public int GetReferencedUserSourcesCount()
        {
            // The prefix check ignores case, so 'user_' also counts; throws through GetSource if a
            // mapped source ID is not in Sources.
            return GetReferencedSources().Count(s => s.Name.StartsWith("User_", StringComparison.InvariantCultureIgnoreCase));
        }

        public int GetReferencedViewsCount()
        {
            return ReferencedViews.Count();
        }

        public int GetSyncScriptsInReferencedSourcesCount()
        {
            var referencedSourceIDs = GetReferencedSourceIDs();
            return SyncScripts.Count(ss => referencedSourceIDs.Contains(ss.SourceID));
        }

        public int GetTotalItemsCount()
        {
            return Items.Count();
        }

        public int GetTotalSourcesCount()
        {
            return Sources.Count();
        }

        public int GetTotalSyncScriptsCount()
        {
            return SyncScripts.Count();
        }

        public int GetViewReferencesCount()
        {
            // Counts mappings, not distinct views, so two items mapped to the same view add 2.
            return DesignMetricsGenerator.GetAllItemMappings().Count(i => ReferencedViews.Contains(i.tableName));
        }

        public int GetViewsReferencingCRMDatabaseCount()
        {
            return GetViewsReferencingDatabaseCount(OrganisationDatabases.CRMDatabase);
        }

        public int GetViewsReferencingItemsFromNonReferencedSourcesCount()
        {
            var referencedSourceIDs = GetReferencedSourceIDs();
            // Names take the form 'Source_Item' from GetItemObjectName; for example, item Orders
            // in the unreferenced source Sales gives 'Sales_Orders'. A view counts once, however
            // many such objects in the sync database's sync schema it depends on.
            var itemObjectNamesInNonReferencedSources = Items
                                                            .Where(i => !referencedSourceIDs.Contains(i.SourceID))
                                                            .Select(GetItemObjectName)
                                                            .ToList();

            return ViewDependencies.Count(kv => kv.Value.Any(so => so.Database == OrganisationDatabases.SyncDatabase &&
                                                                    so.Schema == "sync" &&
                                                                    itemObjectNamesInNonReferencedSources.Contains(so.Name)));
        }

        public int GetViewsReferencingMasterDatabaseCount()
        {
            return GetViewsReferencingDatabaseCount(OrganisationDatabases.MasterDatabase);
        }

        public int GetViewsReferencingNonItemTablesCount()
        {
            var allItemObjectNames = Items.Select(GetItemObjectName);

            // A view counts if any leaf dependency lies outside the sync database, outside the
            // sync schema, or carries no item's object name. A view with no dependencies, or one
            // that touches only item objects, is not counted; names are compared by exact string
            // equality.
            return ViewDependencies.Count(kv => kv.Value.Any(so => so.Database != OrganisationDatabases.SyncDatabase ||
                                                                so.Schema != "sync" ||
                                                                !allItemObjectNames.Contains(so.Name)));
        }

        public int GetViewsReferencingRebatesDatabaseCount()
        {
            return GetViewsReferencingDatabaseCount(OrganisationDatabases.RebatesDatabase);
        }

        private string GetItemObjectName(ItemDto i)
        {
            // Builds the name under which items are matched against sync-schema objects; throws
            // through GetSource when the item's source is missing.
            return $"{GetSource(i.SourceID).Name}_{i.Name}";
        }

        private IEnumerable<int> GetReferencedSourceIDs()
        {
            return
                DesignMetricsGenerator.GetAllItemMappings()
                        .Select(i => i.sourceID)
                        .Distinct();
        }

        private IEnumerable<SourceDto> GetReferencedSources()
        {
            return
                GetReferencedSourceIDs().Select(GetSource);
        }

        private IEnumerable<string> GetReferencedViews()
        {
            var projectViews = DesignMetricsGenerator.GetAllItemMappings()
                                    .Select(i => i.tableName)
                                    .Distinct();

            var syncDB = OrganisationDatabases.SyncDatabase.QuoteIdentifier();

            // Intersect keeps only project table names that are views in the sync schema, each
            // once, comparing case-sensitively.
            var syncViews = SyncSqlConnection.List<string>($"SELECT [TABLE_NAME] FROM {syncDB}.[INFORMATION_SCHEMA].[VIEWS] WHERE [TABLE_SCHEMA] = 'sync'");

            return projectViews.Intersect(syncViews);
        }

        private SourceDto GetSource(int sourceID)
        {
            // Throws when no source has this ID; SingleOrDefault also throws if two sources share
            // it.
            return Sources.SingleOrDefault(s => s.ID == sourceID) ?? throw new Exception($"Source {sourceID} not found");
        }

        private IDictionary<string, IEnumerable<SqlObject>> GetViewDependencies()
        {
            // Calls GetReferencedViews directly, so it runs its own INFORMATION_SCHEMA query
            // rather than reusing the cached list; Intersect yields distinct names, so dict.Add
            // never meets a duplicate key.
            var views = GetReferencedViews();
            var dict = new Dictionary<string, IEnumerable<SqlObject>>();

            foreach (var view in views)
            {
                var entities = new SqlObject(OrganisationDatabases.SyncDatabase, "sync", view).GetLeafReferencedEntities(SyncSqlConnection);
                dict.Add(view, entities);
            }

            return dict;
        }

        private int GetViewsReferencingDatabaseCount(string databaseName)
        {
            // A view counts once if any of its dependencies has this exact database name.
            return ViewDependencies.Count(kv => kv.Value.Any(so => so.Database == databaseName));
        }
    }
}
