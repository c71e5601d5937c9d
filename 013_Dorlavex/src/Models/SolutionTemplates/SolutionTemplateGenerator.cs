/*
 * Builds a Solution template from the IDs of chosen master and sync items. Generate turns null ID
 * lists into empty ones and runs one Add method per kind in a fixed order. Each Add method looks
 * its items up, copies them into solution model objects and appends them to the template. Several
 * kinds also pull in the sync sources they use and, through the provenance dependency graph, the
 * sync views they depend on; both go through the template's IfUnique methods. Most unknown IDs are
 * skipped, and connectors, dashboards, databases and integrations are signed with an organisation,
 * type and ID key.
 */
using static Dorlavex.Database.Constants;
using Dorlavex.Master.Connectors;
using Dorlavex.Cache;
using Dorlavex.CRM.Constants;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.DataProvenance;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Models.Solutions;
using Dorlavex.Master.PostSyncActions;
using Dorlavex.Models.Master;
using Dorlavex.Models.Sync;
using Newtonsoft.Json;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Sync.CrossRuntime;
using CustomPeriodType = Dorlavex.Master.Models.Solutions.CustomPeriodType;
using Solution = Dorlavex.Master.Models.Solutions.Solution;

namespace Dorlavex.Models.SolutionTemplates
{
    public class SolutionTemplateGenerator
    {
        private Cache.Cache Cache { get; }
        private DorlavexMaster Master { get; }
        private DorlavexSync Sync { get; }
        private IWorkingDayContext WorkingDay { get; }
        private ICalendarContext Calendar { get; }
        private IProjectValidator ProjectValidator { get; }
        private IConnectorService ConnectorService { get; }
        private IProvenanceHelper ProvenanceHelper { get; }
        private IPostSyncActionService PostSyncActionService { get; }
        
        /// <summary>
        /// No argument is null-checked, so a null dependency only fails when the Add method that
        /// uses it runs.
        /// </summary>
        public SolutionTemplateGenerator(
            DorlavexMaster master,
            DorlavexSync sync,
            Cache.Cache cache,
            ICalendarContext calendarContext,
            IWorkingDayContext workingDayContext,
            IProjectValidator projectValidator,
            IConnectorService connectorService,
            IProvenanceHelper provenanceHelper,
            IPostSyncActionService postSyncActionService
        )
        {
            Master = master;
            Sync = sync;
            Cache = cache;
            WorkingDay = workingDayContext;
            Calendar = calendarContext;
            ProjectValidator = projectValidator;
            ConnectorService = connectorService;
            ProvenanceHelper = provenanceHelper;
            PostSyncActionService = postSyncActionService;
        }

        /// <summary>
        /// The name is trimmed, so a null name throws NullReferenceException before anything is
        /// added, while every ID list may be null. For most kinds a repeated ID produces a repeated
        /// entry. The call order fixes the order in which shared sync sources and views first reach
        /// the template; for example, custom period type dependencies come before database ones.
        /// </summary>
        public Solution Generate(
            string name,
            string description,
            List<int> dashboardIDs,
            List<int> databaseIDs,
            List<int> favouriteIDs,
            List<int> integrationIDs,

            List<int> viewIDs,
            List<int> syncScriptIDs,
            List<int> profileIDs,
            List<int> calendarIDs,
            List<int> customPeriodTypeIDs,
            List<int> connectorIDs
        )
        {
            var template = new Solution
            {
                Name = name.Trim(),
                Description = description,
                VersionDate = DateTime.UtcNow,
                DorlavexVersion = "24.4.9.2"
            };

            // Null lists become empty, so the matching Add method does nothing instead of throwing
            // in its foreach.
            dashboardIDs = dashboardIDs ?? new List<int>();
            databaseIDs = databaseIDs ?? new List<int>();
            favouriteIDs = favouriteIDs ?? new List<int>();
            integrationIDs = integrationIDs ?? new List<int>();
            connectorIDs = connectorIDs ?? new List<int>();
            viewIDs = viewIDs ?? new List<int>();
            syncScriptIDs = syncScriptIDs ?? new List<int>();
            profileIDs = profileIDs ?? new List<int>();
            calendarIDs = calendarIDs ?? new List<int>();
            customPeriodTypeIDs = customPeriodTypeIDs ?? new List<int>();

            AddCustomPeriodTypes(template, customPeriodTypeIDs);
            AddDatabases(template, databaseIDs);
            AddFavourites(template, favouriteIDs);
            AddDashboards(template, dashboardIDs);
            AddIntegrations(template, integrationIDs);
            AddConnectors(template, connectorIDs);
            AddSyncScripts(template, syncScriptIDs);
            AddSyncViews(template, viewIDs);
            AddProfiles(template, profileIDs);
            AddCalendars(template, calendarIDs);

            return template;
        }

        /// <summary>
        /// Unlike the other Add methods, this one does not skip bad IDs: Single throws on a missing
        /// or duplicated connector ID, and First throws if the connector has no versions. Only the
        /// version with the highest Version value is exported, together with the parameters
        /// returned by ConnectorService.GetForEditing.
        /// </summary>
        private void AddConnectors(Solution template, List<int> connectorIDs)
        {
            foreach (var connectorId in connectorIDs)
            {
                var connector = Master.DorlavexConnects.Single(x => x.ID == connectorId);
                var connectorVersion = connector.DorlavexConnectVersions.OrderByDescending(v => v.Version).First();
                
                var connectorDto = ConnectorService.GetForEditing(connectorId);
                var solutionConnector = new SolutionConnector();

                // New solution-model objects are filled from the master records, so the template
                // holds its own instances rather than the ones read from Master.
                var dorlavexConnector = new Dorlavex.Master.Models.DorlavexConnect();
                var dorlavexConnectorVersion = new Dorlavex.Master.Models.DorlavexConnectVersion();

                dorlavexConnector.CopyProperties(connector);
                dorlavexConnectorVersion.CopyProperties(connectorVersion);

                solutionConnector.Connector = dorlavexConnector;
                solutionConnector.Version = dorlavexConnectorVersion;
                // Secret parameters are blanked by Sanitise before being stored in the template.
                solutionConnector.Parameters = ConnectorParameterMap.Sanitise(connectorDto.Parameters, ConnectorParameterType.Secret).ToList();
                
                // The signing key joins organisation name, type name and ID. With no organisation
                // name and connector 5 it is ":DorlavexConnect:5", and dashboards, databases and
                // integrations use the same pattern.
                solutionConnector.SignWith($"{Master.OrganisationName ?? ""}:{nameof(Dorlavex.Models.Master.DorlavexConnect)}:{connectorId}");
                template.Connectors.Add(solutionConnector);
            }
        }
        
        /// <summary>
        /// Name is set after the copy, so the template records the linked database's DisplayName
        /// whatever the copy put there.
        /// </summary>
        private static void AddIntegrationDatabases(Dorlavex.Master.Models.Solutions.Integration integrationTemplate, Export integration)
        {
            foreach (var exportDatabase in integration.ExportDatabases)
            {
                var database = new Dorlavex.Master.Models.Solutions.Integration.Database();
                database.CopyProperties(exportDatabase);
                database.Name = exportDatabase.Database.DisplayName;

                integrationTemplate.Databases.Add(database);
            }
        }

        /// <summary>
        /// Each export parameter becomes one template parameter, in the order the export enumerates
        /// them.
        /// </summary>
        private static void AddIntegrationParameters(Dorlavex.Master.Models.Solutions.Integration integrationTemplate, Export integration)
        {
            foreach (var integrationParameter in integration.Parameters)
            {
                var parameter = new Dorlavex.Master.Models.Solutions.Integration.Parameter();
                parameter.CopyProperties(integrationParameter);

                integrationTemplate.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Unknown calendar IDs are skipped. Working days become a Day-to-Value dictionary, so
        /// ToDictionary throws if the calendar has two entries for the same Day.
        /// </summary>
        private void AddCalendars(Solution template, List<int> calendarIDs)
        {
            foreach (var calendarID in calendarIDs)
            {
                var calendar = Calendar.FindByID(calendarID);

                if (calendar != null)
                {
                    var calendarTemplate = new Solution.Calendar
                    {
                        Name = calendar.Name,
                        WorkingDays = WorkingDay
                            .GetAllForCalendar(calendarID)
                            .Select(c => new {c.Day, c.Value})
                            .ToDictionary(c => c.Day, c => c.Value)
                    };

                    template.Calendars.Add(calendarTemplate);
                }
            }
        }

        /// <summary>
        /// Each found type is copied with its custom periods and added to the template before its
        /// sync link is examined. Because the added object is the same instance, clearing the link
        /// names afterwards still changes the stored entry. When no sync item matches the type's
        /// source and item names, the copied names are kept as they are.
        /// </summary>
        private void AddCustomPeriodTypes(Solution template, List<int> customPeriodTypeIDs)
        {
            foreach (var customPeriodTypeID in customPeriodTypeIDs)
            {
                var customPeriodType = Master.CustomPeriodTypes.Find(customPeriodTypeID);

                if (customPeriodType != null)
                {
                    var customPeriodTypeTemplate = new CustomPeriodType();
                    customPeriodTypeTemplate.CopyProperties(customPeriodType);
                    
                    foreach (var customPeriod in customPeriodType.CustomPeriods)
                    {
                        var customPeriodTemplate = new Dorlavex.Master.Models.Solutions.CustomPeriod();
                        customPeriodTemplate.CopyProperties(customPeriod);

                        customPeriodTypeTemplate.CustomPeriods.Add(customPeriodTemplate);
                    }
                    
                    template.CustomPeriodTypes.Add(customPeriodTypeTemplate);

                    // The sync item is matched on both source name and item name, and the first
                    // match is used.
                    var sourceItem = Sync.Items.FirstOrDefault(x => x.Source.Name == customPeriodType.SyncSourceName && x.Name == customPeriodType.SyncItemName);
                    
                    if (sourceItem != null)
                    {
                        // For a personal source the link is cleared and nothing from the source is
                        // added. For any other source, the item's dependent views and the source
                        // itself are added.
                        if (sourceItem.Source.IsAPersonalSource())
                        {
                            customPeriodTypeTemplate.SyncItemName = null;
                            customPeriodTypeTemplate.SyncSourceName = null;
                        }
                        else
                        {
                            var requiredViews = FindSyncViewsUsedBy(DependencyRequestType.SyncItem, sourceItem.ID);
                            foreach (var dependency in requiredViews)
                            {
                                template.AddSyncViewIfUnique(dependency);
                            }

                            var source = new SyncSource()
                            {
                                Name = sourceItem.Source.Name,
                                Type = sourceItem.Source.Type,
                                Notes = sourceItem.Source.Notes
                            };

                            template.AddSyncSourceIfUnique(source);
                        }
                    }
                }
            }
        }

        private void AddDashboards(Solution template, List<int> dashboardIDs)
        {
            // One populator is shared by all widgets and resolves defined period IDs to names,
            // yielding null when an ID is not found.
            var replacer = new DefinedPeriodPopulator(id => this.Master.DefinedPeriods.Find(id)?.Name ?? null);
            
            foreach (var dashboardID in dashboardIDs)
            {
                var dashboard = new Dorlavex.Master.Models.Solutions.Dashboard();
                var findDashboard = this.Master.Dashboards.Find(dashboardID);
                if (findDashboard != null)
                {
                    dashboard.CopyProperties(findDashboard);

                    dashboard.Folders = findDashboard.Folders.Select(f => f.Name).ToList();

                    // Lines and widgets are copied in ascending Position order, so the template
                    // follows Position rather than store order.
                    foreach (var l in findDashboard.Lines.OrderBy(l => l.Position))
                    {
                        var line = new Dorlavex.Master.Models.Solutions.Dashboard.Line();
                        line.CopyProperties(l);

                        foreach (var w in l.Widgets.OrderBy(w => w.Position))
                        {
                            var widget = new Dorlavex.Master.Models.Solutions.Dashboard.Widget();
                            widget.CopyProperties(w);
                            // The widget's database is recorded by DisplayName instead of as an
                            // object, and IsMinimised takes the on-open flag.
                            widget.Database = w.Database?.DisplayName;
                            widget.IsMinimised = w.IsMinimisedOnOpen;

                            // Widgets without a query object skip period population.
                            if (widget.QueryXmlObject != null)
                            {
                                replacer.Populate(widget.QueryXmlObject);
                            }

                            line.Widgets.Add(widget);
                        }

                        dashboard.Lines.Add(line);
                    }

                    dashboard.SignWith($"{Master.OrganisationName ?? ""}:{nameof(Dorlavex.Models.Master.Dashboard)}:{findDashboard.ID}");
                    template.Dashboards.Add(dashboard);
                }
            }
        }

        /// <summary>
        /// A database is exported only when it exists and has at least one version; otherwise the
        /// ID is skipped silently. The design comes from the highest-numbered version: versions 1,
        /// 2 and 5 give version 5's Project JSON. That project is repaired with the database's
        /// finance flag before use.
        /// </summary>
        private void AddDatabases(Solution template, List<int> databaseIDs)
        {
            foreach (var databaseID in databaseIDs)
            {
                var database = new Dorlavex.Master.Models.Solutions.Database();
                var org = Master.Databases.Find(databaseID);

                var hasVersions = Master.Versions.Any(v => v.DatabaseID == databaseID);

                if (org != null)
                {
                    if (hasVersions)
                    {
                        database.Name = org.DisplayName;
                        var project = JsonConvert.DeserializeObject<Dorlavex.Master.Models.Project.Project>(
                            (
                                from version in Master.Versions
                                where version.DatabaseID == databaseID
                                orderby version.Number descending
                                select version.Project
                            ).First()
                        );

                        ProjectValidator.Repair(project, org.IsFinance);

                        AddSyncViews(template, databaseID, DependencyRequestType.Database);

                        // Null entries from GetDataItemsInUse are skipped.
                        foreach (var dataItem in project.GetDataItemsInUse())
                        {
                            if (dataItem != null)
                            {
                                // Data item IDs, source IDs, calculated-value source item IDs and
                                // the calendar link are overwritten before serialising, so the
                                // stored design keeps none of this store's values for them. Each
                                // non-personal source is recorded in the template by name, type
                                // and notes instead.
                                dataItem.id = -1;
                                dataItem.sourceID = -1;
                                dataItem.workingDayCalendarID = null;

                                foreach (var calculatedValue in dataItem.transformedColumns)
                                {
                                    calculatedValue.sourceItemID = -1;
                                }

                                var source = Sync.Sources.FirstOrDefault(s => s.Name == dataItem.sourceName);

                                if (source != null && !source.IsAPersonalSource())
                                {
                                    var solutionSource = new SyncSource
                                    {
                                        Name = source.Name,
                                        Type = source.Type,
                                        Notes = source.Notes
                                    };

                                    template.AddSyncSourceIfUnique(solutionSource);
                                }
                            }
                        }

                        // Identifiers are removed after the data item edits and before ToString,
                        // so Design holds the cleaned project.
                        project.RemoveEntityIdentifiers();

                        database.Design = project.ToString();
                        database.Type = org.Type;

                        // Defined periods are filtered against the repaired project's periods.
                        AddDefinedPeriods(database, org, project);

                        // If two settings share a name, only the first is kept; later ones fail
                        // the ContainsKey check rather than making Add throw.
                        foreach (var setting in org.Settings)
                        {
                            if (!database.Settings.ContainsKey(setting.Name))
                            {
                                database.Settings.Add(setting.Name, setting.Value);
                            }
                        }

                        database.Schedule = BuildSchedule.FromJson(org.BuildScheduleJSON);

                        database.SignWith($"{Master.OrganisationName ?? ""}:{nameof(Dorlavex.Models.Master.Database)}:{org.ID}");
                        template.Databases.Add(database);
                    }
                }
            }
        }

        /// <summary>
        /// Defined periods are exported in name order. Type IDs -3, -2 and -1 map to Year, Month
        /// and Day. Any other ID is looked up among the database's period types and kept as Custom
        /// only if that type's name is one of the project's period names; otherwise continue drops
        /// the period. For example, TypeID 12 named Quarter is kept only when the project has a
        /// period named Quarter.
        /// </summary>
        private void AddDefinedPeriods(Dorlavex.Master.Models.Solutions.Database databaseTemplate, Dorlavex.Models.Master.Database database, Dorlavex.Master.Models.Project.Project project)
        {
            // Period types come from the metadata cache, keyed by the database's Name rather than
            // its DisplayName.
            var databasePeriodTypes = Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name).PeriodTypes;
            // This is a deferred query, evaluated again for each defined period that reaches the
            // default case.
            var usedPeriodTypeNames = project.Periods.Select(p => p.name);

            foreach (var definedPeriod in database.DefinedPeriods.OrderBy(dp => dp.Name))
            {
                var definedPeriodTemplate = new Dorlavex.Master.Models.Solutions.DefinedPeriod();
                definedPeriodTemplate.CopyProperties(definedPeriod);

                switch (definedPeriod.TypeID)
                {
                    case -3:
                        definedPeriodTemplate.Type = "Year";
                        break;
                    case -2:
                        definedPeriodTemplate.Type = "Month";
                        break;
                    case -1:
                        definedPeriodTemplate.Type = "Day";
                        break;
                    default:
                        // SingleOrDefault throws if two period types share the ID. An unknown ID
                        // gives a null name, and that period is then dropped unless some project
                        // period's name is null.
                        var definedPeriodPeriodTypeName = databasePeriodTypes
                            .SingleOrDefault(dpt => dpt.ID == definedPeriod.TypeID)?.Name;

                        if (!usedPeriodTypeNames.Contains(definedPeriodPeriodTypeName)) continue;
                        definedPeriodTemplate.Type = "Custom";
                        
                        break;
                }

                databaseTemplate.DefinedPeriods.Add(definedPeriodTemplate);
            }
        }

        private void AddFavourites(Solution template, List<int> favouriteIDs)
        {
            // Favourites are chosen by filtering Master.Favourites on the ID list, so unknown IDs
            // match nothing and repeated IDs do not repeat a favourite. Conversion and period-name
            // lookup happen inside FavouriteExtractor.
            var extractor = new FavouriteExtractor(
                Master.Favourites
                    .Where(favourite => favouriteIDs.Contains(favourite.ID))
                    .ToList(),
                Master.OrganisationName,
                id => Master.DefinedPeriods.Find(id)?.Name
            );
            
            template.Favourites.AddRange(extractor.Extract());
        }

        private void AddIntegrations(Solution template, List<int> integrationIDs)
        {
            // Unknown integration IDs are skipped. Found ones get their databases and parameters
            // copied and are signed with the type name Export, giving ":Export:3" for integration
            // 3 with no organisation name.
            foreach (var integrationID in integrationIDs)
            {
                var integrationTemplate = new Dorlavex.Master.Models.Solutions.Integration();
                var integration = this.Master.Exports.Find(integrationID);
                if (integration != null)
                {
                    integrationTemplate.CopyProperties(integration);
                    integrationTemplate.Code = integration.Code;

                    AddIntegrationDatabases(integrationTemplate, integration);
                    AddIntegrationParameters(integrationTemplate, integration);

                    integrationTemplate.SignWith($"{Master.OrganisationName ?? ""}:{nameof(Export)}:{integration.ID}");
                    template.Integrations.Add(integrationTemplate);
                }
            }
        }

        private void AddProfiles(Solution template, List<int> profileIDs)
        {
            // Unknown profile IDs are skipped, and only the name and settings are carried over.
            foreach (var profileID in profileIDs)
            {
                var profile = Master.Profiles.Find(profileID);

                if (profile != null)
                {
                    var profileTemplate = new Solution.Profile
                    {
                        Name = profile.Name,
                        Settings = profile.Settings
                    };

                    template.Profiles.Add(profileTemplate);
                }
            }
        }

        /// <summary>
        /// Scripts on personal sources are skipped; for others the script's source is added, followed by the
        /// post-sync action keyed by source and script ID and carrying the script's sequence.
        /// </summary>
        private void AddSyncScripts(Solution template, List<int> syncScriptIDs)
        {
            foreach (var syncScriptID in syncScriptIDs)
            {
                var syncScript = Sync.SyncScripts.Find(syncScriptID);

                if (syncScript != null && !syncScript.Source.IsAPersonalSource())
                {
                    var sourceName = syncScript.Source.Name;
                    var sourceTemplate = new SyncSource
                    {
                        Name = sourceName,
                        Type = syncScript.Source.Type,
                        Notes = syncScript.Source.Notes
                    };
                    
                    template.AddSyncSourceIfUnique(sourceTemplate);
                    
                    // The post-sync action is fetched by source ID and script ID, then converted
                    // using the source name rather than its ID.
                    var syncScriptTemplate = PostSyncActionService.Get(syncScript.Source.ID, syncScript.ID)
                        .AsSolutionSyncAction(sourceName, syncScript.Sequence);
                    
                    template.SyncScripts.Add(syncScriptTemplate);
                }
            }
        }

        /// <summary>
        /// Each view ID is passed to the dependency search as a sync item, so each selection
        /// contributes the sync views FindSyncViewsUsedBy finds for that item.
        /// </summary>
        private void AddSyncViews(Solution template, IEnumerable<int> viewIDs)
        {
            foreach (var itemID in viewIDs)
            {
                AddSyncViews(template, itemID, DependencyRequestType.SyncItem);
            }
        }
        
        /// <summary>
        /// This overload is shared by the view list, which passes SyncItem, and by AddDatabases,
        /// which passes Database. Filtering views already present is left to AddSyncViewIfUnique.
        /// </summary>
        private void AddSyncViews(Solution template, int id, DependencyRequestType type)
        {
            var requiredViews = FindSyncViewsUsedBy(type, id);
            
            foreach (var dependency in requiredViews)
            {
                template.AddSyncViewIfUnique(dependency);
            }
        }

        private IEnumerable<SyncView> FindSyncViewsUsedBy(DependencyRequestType type, int id)
        {
            // The graph is requested with MaxDistance -1 and filtered to SyncItem nodes. Each
            // node's item is looked up in Sync.Items and turned into a SyncView carrying its
            // source's name, type and notes.
            var graph = ProvenanceHelper.UsesWhat(type, id, new DependencyGraphOptions {MaxDistance = -1});
            
            // The query is lazy and runs only when the caller's foreach enumerates it. Reverse
            // yields the views in the opposite order to the graph's node order, so callers add
            // them last-first.
            return graph.Nodes
                .Where(kv => kv.Value.NodeType == DependencyNodeType.SyncItem)
                .Select(node => this.Sync.Items.Find(node.Value.ID))
                .Select(item => new SyncView
                {
                    Name = item.Name,
                    SQL = item.SQL,
                    SyncSource = new SyncSource
                    {
                        Name = item.Source.Name,
                        Type = item.Source.Type,
                        Notes = item.Source.Notes
                    }
                })
                .Reverse();
        }
    }
}
