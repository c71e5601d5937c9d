/*
 * Checks a Project against the selectable sync items, their column mappings, calendars and custom
 * period types, and either reports problems or fixes them in place. Validate only reads and builds
 * a ValidateResponse, while Repair runs a fixed chain of repair steps that mutate the project and
 * each return whether they changed anything. Both paths share two per-instance caches: the lazily
 * loaded sync item list and the per-table mapping lists, so one instance sees one snapshot of that
 * repository data for its whole lifetime.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Constants;
using static Dorlavex.Database.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.DatabaseBuild.Repairing;
using Dorlavex.Master.Helpers.DatabaseBuild.Repositories;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.SyncSources;
using Dorlavex.Sync.Server.ItemData;
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Helpers.DatabaseBuild.SyncModels;
using Shared.Extensions;
using Shared.FunctionalExtensions;
using SyncItem = Dorlavex.Master.Helpers.DatabaseBuild.SyncModels.SyncItem;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.Services.DatabaseBuild;

namespace Dorlavex.Master.Helpers
{
    public class ProjectValidator : IProjectValidator
    {
        public ProjectValidator(ISyncItemRepository syncItemRepository, ICustomPeriodRepository customPeriodRepository, ICalendarContext calendarContext, ISyncSourceRepository syncSourceRepository)
        {
            SyncItemRepository = syncItemRepository;
            // The repository query runs at most once per instance, on the first access to
            // SyncDBItems.Value from Validate or the ID and name repair; later calls reuse that
            // list.
            SyncDBItems = new Lazy<IEnumerable<SyncItem>>(() =>
            {
                return SyncItemRepository.GetSelectableSyncItems();
            });
            CustomPeriodRepository = customPeriodRepository;
            CalendarContext = calendarContext;
            SyncSourceRepository = syncSourceRepository;
        }

        /// <summary>
        /// Keyed by table name with the default comparer, so table names differing only in case are
        /// cached separately; entries are never removed.
        /// </summary>
        Dictionary<string, IEnumerable<SyncItemMapping>> _cachedSyncItemMappings = new Dictionary<string, IEnumerable<SyncItemMapping>>();

        private ISyncItemRepository SyncItemRepository { get; set; }
        private ISyncSourceRepository SyncSourceRepository { get; }
        private Lazy<IEnumerable<SyncItem>> SyncDBItems { get; set; }
        private ICustomPeriodRepository CustomPeriodRepository { get; set; }
        private ICalendarContext CalendarContext { get; }
        /// <summary>
        /// Written into project options as its integer value by AddMissingOptions when the
        /// IndexingType key is absent.
        /// </summary>
        public SummaryType DefaultIndexingType { get; set; }

        public ValidateResponse Validate(Project project)
        {
            var projectItemsInUse = project.GetDataItemsInUse();

            // A deferred query: it is re-evaluated against SyncDBItems each time it is enumerated,
            // by the Except below and by the Select that builds MissingDataItems.
            var missingFromDatabaseDataItems = projectItemsInUse.Where(projectItem =>
                            !SyncDBItems.Value.Any(ssi => ssi.ItemID == projectItem.id));

            List<Mapping> missingFromDatabaseMappings = new List<Mapping>();

            // Only items that exist in the sync database get their mappings checked; missing items
            // are already reported whole.
            foreach (var usedProjectItem in projectItemsInUse.Except(missingFromDatabaseDataItems))
            {
                IEnumerable<string> syncSourceMappingNames = GetCachedSyncItemMappings(usedProjectItem.tableName)
                    .Select(sim => sim.ColumnName);

                // Budget tables are stored pivoted, so their raw column names are replaced by the
                // unpivoted names before project mappings are compared against them.
                if (usedProjectItem.asBudgetItem)
                {
                    //Unpivot the budget table mappings
                    var pivotShape = new BudgetPivotShape(syncSourceMappingNames);
                    syncSourceMappingNames = pivotShape.UnpivotedColumnNames;
                }

                // Transformed column titles count as valid targets too, so a mapping onto a
                // transformed column is not reported as missing.
                syncSourceMappingNames = syncSourceMappingNames
                    .Union(
                            usedProjectItem.transformedColumns.Select(t => t.title)
                        );

                // Name matching ignores case: a mapping named "amount" is satisfied by a source
                // column "Amount".
                var missingMappingsList = usedProjectItem.mappings
                        .Where(m => !syncSourceMappingNames.Contains(m.Name, StringComparison.InvariantCultureIgnoreCase));

                // Entries are later formatted as "table.column", e.g. a mapping "Cost" on table
                // "Sales" gives "Sales.Cost".
                missingFromDatabaseMappings.AddRange(missingMappingsList);
            }

            var dimensionsWithoutTitle = new List<string>();
            var unmappedDataItemDimensions = new List<UnmappedDimensionDataitem>();
            foreach (var dimension in project.Dimensions)
            {
                foreach (var item in dimension.DataItems)
                {
                    // All on an empty sequence is true, so a dimension item with no mappings at
                    // all is reported as unmapped, as is one whose mappings include no link field.
                    var missingAllMappings = item.mappings.All(m => !m.IsLinkField);
                    if (missingAllMappings)
                    {
                        unmappedDataItemDimensions.Add(new UnmappedDimensionDataitem { Dimension = dimension, Dataitem = item });
                    }
                }
                if (string.IsNullOrEmpty(dimension.Title))
                {
                    dimensionsWithoutTitle.Add(dimension.Name);
                }
            }

            var result = new ValidateResponse()
            {
                MissingDataItems = missingFromDatabaseDataItems.Select(item => new DataItems { id = item.id, name = item.name, sourceID = item.sourceID, sourceName = item.sourceName }).ToList(),
                MissingMappings = missingFromDatabaseMappings.Select(m => $"{m.DataItem.tableName}.{m.Name}").ToList(),
                UnmappedDimensions = unmappedDataItemDimensions.Select(d => $"Dimension: {d.Dimension.Name} - Item: {d.Dataitem.name}").ToList(),
                DimensionNamesMissingTitles = dimensionsWithoutTitle
            };

            // Each in-use item validates itself; SelectErrors turns those results into error
            // messages appended after any existing structural errors.
            result.StructuralErrors.AddRange(projectItemsInUse.Select(projectItem => projectItem.Validate()).SelectErrors());

            // Only working-day budget items with a calendar ID are checked here; a working-day
            // item with no ID produces no error in this method.
            var budgetItemsWithWorkingDays = projectItemsInUse.Where(item => item.asBudgetItem && item.budgetSplitType == BudgetSplitType.WorkingDays);
            foreach (var dataItem in budgetItemsWithWorkingDays)
            {
                if (dataItem.workingDayCalendarID.HasValue)
                {
                    var selectedWorkingDayCalendarExists = CalendarContext.FindByID(dataItem.workingDayCalendarID.Value) != null;
                    if (!selectedWorkingDayCalendarExists)
                    {
                        result.StructuralErrors.Add($"{dataItem.GetDataItemDetails()} has the invalid working day calendar id '{dataItem.workingDayCalendarID}'.");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the same instance it was given, already mutated; whether anything changed is
        /// discarded.
        /// </summary>
        public Project GetRepairedProject(Project project, bool isFinance)
        {
            Repair(project, isFinance);
            return project;
        }

        /// <summary>
        /// The steps are joined with the non-short-circuiting | so every step runs, in the listed
        /// order, even after an earlier one has reported a change.
        /// </summary>
        public bool Repair(Project project, bool isFinance)
        {
            bool repaired = false;
            // Computed once before the steps run, so the item-level steps all work on this same
            // set of items.
            var projectItemsInUse = project.GetDataItemsInUse();

            repaired |=
                RenameTransformColumns(projectItemsInUse)
                | UpdateProjectItemsWithSyncItemIDsAndNames(projectItemsInUse)
                | SetMissingEntityIdentifiers(project)
                | MigrateOutdatedStandardPeriodTypeIDs(project)
                | EnsureProjectHasDayPeriodType(project)
                | UpdateProjectToMasterCustomPeriodIDs(project)
                | AddMissingOptions(project)
                | SetMissingDimensionPositions(project)
                | SetMissingChildDimensionIncludeAsPropertyTypes(project)
                | RemoveRollingHistoryFromFinanceDatabase(project, isFinance)
                | RepairBudgetItems(projectItemsInUse)
                | AddOriginNameToDataItems(projectItemsInUse)
                | LockBudgetingAndForecastingStreams(project.Streams);

            return repaired;
        }

        /// <summary>
        /// Fills each item's origin from its sync item in the source repository, when that sync
        /// item exists and has an origin.
        /// </summary>
        private bool AddOriginNameToDataItems(IEnumerable<DataItems> dataItems)
        {
            bool repaired = false;

            foreach (var item in dataItems)
            {
                var origin = item.origin;
                // IDs at or below the None value have no sync item, so no lookup is made for them.
                if(item.id <= SyncItemId.None.Value) continue;
                var dbItem = SyncSourceRepository.GetItemById(SyncItemId.From(item.id));
                // Tap runs only when the lookup found an item; when it did not, or the item has no
                // origin, the existing origin is kept.
                dbItem.Tap(val => {
                    if (val.Origin.HasValue)
                    {
                        item.origin = (string)val.Origin.Value;
                    }
                });

                // Compares before and after, so rewriting the same origin string does not count as
                // a repair.
                repaired |= origin != item.origin;
            }
            return repaired;
        }

        /// <summary>
        /// Every stream flagged IsBFStream, and each of its data items, ends up locked; the result
        /// is true if at least one lock flag had to be turned on.
        /// </summary>
        private bool LockBudgetingAndForecastingStreams(StreamsList streams)
        {
            bool repaired = false;

            foreach (var stream in streams.Where(stream => stream.IsBFStream))
            {
                if (!stream.IsLocked)
                {
                    stream.IsLocked = true;
                    repaired = true;
                }

                foreach (var dataItem in stream.DataItems.Where(dataItem => !dataItem.isLocked))
                {
                    dataItem.isLocked = true;
                    repaired = true;
                }
            }

            return repaired;
        }

        private bool RepairBudgetItems(IEnumerable<DataItems> dataItems)
        {
            var repaired = false;

            foreach (var dataItem in dataItems)
            {
                // Every item takes exactly one path: budget items are repaired by split type, all
                // others are cleared of budget settings.
                repaired |= dataItem.asBudgetItem ? RepairBudgetItem(dataItem) : RepairNonBudgetItem(dataItem);
            }

            return repaired;
        }

        private bool RepairBudgetItem(DataItems dataItem)
        {
            switch (dataItem.budgetSplitType)
            {
                case BudgetSplitType.None:
                case BudgetSplitType.CalendarDays:
                    return RepairNonWorkingDayBudget(dataItem);

                case BudgetSplitType.WorkingDays:
                    return RepairWorkingDayBudget(dataItem);

                default:
                    // An unrecognised split type throws, which stops the whole Repair chain
                    // partway through.
                    throw new InvalidOperationException($"Unknown budget split type {dataItem.budgetSplitType}");
            }
        }

        /// <summary>
        /// None and CalendarDays splits use no calendar, so any leftover calendar ID or name is
        /// cleared.
        /// </summary>
        private bool RepairNonWorkingDayBudget(DataItems dataItem)
        {
            if (dataItem.workingDayCalendarID.HasValue || dataItem.workingDayCalendarName != null)
            {
                dataItem.workingDayCalendarID = null;
                dataItem.workingDayCalendarName = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The calendar name is treated as the key and the ID is resynced from it. Example: name
        /// "Office" stored with ID 5, calendar found with ID 7, so the ID becomes 7 and true is
        /// returned; if no calendar has that name, the item falls back to the None split with both
        /// calendar fields cleared.
        /// </summary>
        private bool RepairWorkingDayBudget(DataItems dataItem)
        {
            // With no name there is nothing to look up, so the item drops back to the None split.
            if (dataItem.workingDayCalendarName == null)
            {
                dataItem.workingDayCalendarID = null;
                dataItem.budgetSplitType = BudgetSplitType.None;
                return true;
            }
            var calendarByName = CalendarContext.GetByName(dataItem.workingDayCalendarName);

            if (calendarByName != null)
            {
                if (dataItem.workingDayCalendarID != calendarByName.ID)
                {
                    dataItem.workingDayCalendarID = calendarByName.ID;
                    return true;
                }
            }
            else
            {
                dataItem.budgetSplitType = BudgetSplitType.None;
                dataItem.workingDayCalendarID = null;
                dataItem.workingDayCalendarName = null;
                return true;
            }
            return false;
        }

        private bool RepairNonBudgetItem(DataItems dataItem)
        {
            // Any budget split or calendar setting on a non-budget item is reset, so all three
            // fields end up in their empty state.
            if (dataItem.budgetSplitType != BudgetSplitType.None || dataItem.workingDayCalendarID != null || dataItem.workingDayCalendarName != null)
            {
                dataItem.budgetSplitType = BudgetSplitType.None;
                dataItem.workingDayCalendarID = null;
                dataItem.workingDayCalendarName = null;
                return true;
            }

            return false;
        }

        private bool UpdateProjectItemsWithSyncItemIDsAndNames(IEnumerable<DataItems> dataItems)
        {
            return dataItems.RepairProjectIDsAndNames(SyncDBItems.Value);
        }

        private bool SetMissingEntityIdentifiers(Project project)
        {
            if (project.HasMissingEntityIdentifiers)
            {
                project.SetMissingEntityIdentifiers();
                return true;
            }
            return false;
        }

        private bool MigrateOutdatedStandardPeriodTypeIDs(Project project)
        {
            // Projects where Day has ID -3 use the old numbering; Day and Year swap IDs so Day
            // becomes -1 and Year -3. If there is no Year period, only Day is changed.
            if (project.Periods.Any(x => x.name.Equals("Day") && x.id == -3))
            {
                // Swap Day and Year
                var periodDay = project.Periods.FirstOrDefault(x => x.name == "Day");
                var periodYear = project.Periods.FirstOrDefault(x => x.name == "Year");
                if (periodDay != null)
                {
                    periodDay.id = -1;
                }
                if (periodYear != null)
                {
                    periodYear.id = -3;
                }

                return true;
            }
            return false;
        }

        private bool EnsureProjectHasDayPeriodType(Project project)
        {
            // Runs after the migration above, so an existing Day keeps its migrated ID and only
            // projects with no Day at all gain one at -1.
            if (project.Periods.Any(x => x.name.Equals("Day")) == false)
            {
                project.Periods.Add(new Period { id = -1, name = "Day", quantity = 31, depth = -1 });
                return true;
            }
            return false;
        }

        private bool UpdateProjectToMasterCustomPeriodIDs(Project project)
        {
            // Non-negative IDs mark custom periods, which are matched to the master custom period
            // types by name. The loop works on a copy so removing a period does not disturb
            // enumeration.
            foreach (var periodType in project.Periods.Where(x => x.id >= 0).ToList())
            {
                var customPeriodTypeID = CustomPeriodRepository.GetCustomPeriodTypeID(periodType.name);
                if ((int?)periodType.id != customPeriodTypeID)
                {
                    if (customPeriodTypeID == null)
                    {
                        project.Periods.Remove(periodType);
                    }
                    else
                    {
                        periodType.id = customPeriodTypeID.Value;
                    }
                    // Returns after the first period it changes, so with two stale custom periods
                    // one Repair call fixes only the first.
                    return true;
                }
            }
            return false;
        }

        private bool AddMissingOptions(Project project)
        {
            if (project.Options == null)
            {
                project.Options = new Dictionary<string, string>();
            }

            // Each synonym key is filled with its default only when it has no value.
            if (project.Options.ValueOrDefault("CodeSynonym") == null)
            {
                project.Options.Add("CodeSynonym", "Code");
            }

            if (project.Options.ValueOrDefault("SalesSynonym") == null)
            {
                project.Options.Add("SalesSynonym", "Activity");
            }

            if (project.Options.ValueOrDefault("NoSalesSynonym") == null)
            {
                project.Options.Add("NoSalesSynonym", "No Activity");
            }

            if (project.Options.ValueOrDefault("OpportunitiesSynonym") == null)
            {
                project.Options.Add("OpportunitiesSynonym", "All");
            }

            // Only adding IndexingType makes this step return true; adding synonym defaults alone
            // returns false.
            if (!project.Options.ContainsKey("IndexingType"))
            {
                project.Options.Add("IndexingType", Convert.ToString((int)DefaultIndexingType));
                return true;
            }

            return false;
        }

        private bool SetMissingDimensionPositions(Project project)
        {
            bool repaired = false;
            foreach (var dimensionItem in project.Dimensions)
            {
                if (dimensionItem.DataItems != null)
                {
                    // Positions are renumbered from 1 only when the dimension has items and all have
                    // position 0. A partly numbered dimension is left alone, and the method
                    // returns after the first dimension it fixes.
                    if (dimensionItem.DataItems.Any() && dimensionItem.DataItems.All(d => d.position == 0))
                    {
                        int position = 1;
                        foreach (var itemDimension in dimensionItem.DataItems)
                        {
                            itemDimension.position = position++;
                        }
                        return true;
                    }
                }
            }
            return repaired;
        }

        private bool SetMissingChildDimensionIncludeAsPropertyTypes(Project project)
        {
            // The repair logic for child dimensions lives in DimensionIncludeAsProperty; this only
            // passes its result into the Repair chain.
            return new DimensionIncludeAsProperty().Repair(project);
        }

        private bool RemoveRollingHistoryFromFinanceDatabase(Project project, bool isFinance)
        {
            // Only finance projects with an active rolling history type are changed; the
            // configuration is replaced with a freshly constructed one.
            if (isFinance && project.RollingHistoryConfiguration != null && project.RollingHistoryConfiguration.Type != RollingHistoryTypes.None)
            {
                project.RollingHistoryConfiguration = new RollingHistoryConfiguration();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds any instance where a sheets transform column name has the same name as a database source table column name.
        /// If this is found, it is altered to reduce this chance of confusion significantly.
        /// SIDE EFFECT: Also renames the corresponding column transforms.
        /// </summary>
        private bool RenameTransformColumns(IEnumerable<DataItems> dataItemsList)
        {
            int count = 0;

            foreach (var dataItem in dataItemsList)
            {
                // A deferred projection over the cached list, so repeated Contains calls below do
                // not query the repository again.
                var mappingNames = GetCachedSyncItemMappings(dataItem.tableName).Select(mapping => mapping.ColumnName);

                foreach (var tc in dataItem.transformedColumns)
                {
                    // Unlike Validate, this match is case-sensitive: a transform titled "amount"
                    // does not clash with a source column "Amount".
                    if (mappingNames.Contains(tc.title))
                    {
                        // Suffixes are tried in order until free of both sibling transform titles
                        // and source columns. Example: "Amount" clashes, "Amount_1" is already a
                        // transform title, so "Amount_2" is used.
                        var i = 0;
                        string newTitle;
                        do
                        {
                            ++i;
                            newTitle = $"{tc.title}_{i}";
                        } while (dataItem.transformedColumns.Any(f => f.title == newTitle) || mappingNames.Contains(newTitle));

                        // The mapping pointing at this transformed column is renamed too, so it
                        // keeps matching the column title; Single throws if more than one such
                        // mapping exists.
                        if (dataItem.mappings.Any(mapping => mapping.Column == tc.id && mapping.IsTransformedColumn))
                        {
                            dataItem.mappings.Single(mapping => mapping.Column == tc.id && mapping.IsTransformedColumn).Name = newTitle;
                        }

                        tc.title = newTitle;
                        count++;
                    }
                }
            }

            return count > 0;
        }

        public IEnumerable<SyncItemMapping> GetCachedSyncItemMappings(string tableName)
        {
            // The first request for a table hits the repository; later ones, from Validate or
            // RenameTransformColumns, reuse the cached list.
            if (_cachedSyncItemMappings.TryGetValue(tableName, out var cachedResult))
            {
                return cachedResult;
            }

            // Materialised with ToList so the cached sequence is not re-queried each time it is
            // enumerated.
            var mapping = SyncItemRepository.GetSyncItemMappings(tableName).ToList();
            _cachedSyncItemMappings[tableName] = mapping;
            return mapping;
        }

        /// <summary>
        /// Pairs a dimension with one of its items so Validate can format the UnmappedDimensions
        /// messages.
        /// </summary>
        private class UnmappedDimensionDataitem
        {
            public Dimension Dimension { get; set; }
            public DataItems Dataitem { get; set; }
        }
    }
}
