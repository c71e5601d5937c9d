/*
 * Builds and maintains the storage behind a dimension grouping. That storage is an app-generated
 * sync item with a parent-dimension code column plus one text column per grouping dimension, and a
 * design-side grouping that ties those columns to child dimensions. Creation registers
 * app-generated data, ensures a per-database managed source, and creates the item, then the
 * design, then the Grouping and its first GroupingDimension. UpdateItem rewrites the item's
 * columns from the stored dimensions and then the design. Each design update also stamps Modified,
 * and updates order dimensions by ID so columns and child dimensions keep a stable order.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.ETL;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Databases;
using Dorlavex.Master.Databases.Design;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.DataLoad.AppGeneratedItem;
using Dorlavex.Sync.Entities;
using SourceType = Dorlavex.ETL.SyncSources.SourceType;
using Design = Dorlavex.Master.Databases.Design;
using AppGeneratedDataId = Dorlavex.Master.Abstractions.AppGeneratedItems.AppGeneratedDataId;
using Shared.DateTimeProvider;

namespace Dorlavex.Master.Groupings
{
    public class DesignService : IDesignService
    {
        private readonly IAppGeneratedDataContext _appGeneratedDataContext;
        private readonly IAppGeneratedItemService _appGeneratedItemService;
        private readonly IDatabaseMetadataProvider _databaseMetadataProvider;
        private readonly IDateTimeProvider _dateTimeProvider;
        /// <summary>
        /// This is the design-side grouping service, distinct from this class despite the field
        /// name.
        /// </summary>
        private readonly Dorlavex.Master.Databases.Design.IGroupingService _designService;
        private readonly IGroupingContext _groupingContext;
        private readonly IGroupingDimensionContext _groupingDimensionContext;
        private readonly ISourceContext _sourceContext;

        public DesignService(
            IAppGeneratedDataContext appGeneratedDataContext,
            IAppGeneratedItemService appGeneratedItemService,
            IDatabaseMetadataProvider databaseMetadataProvider,
            IDateTimeProvider dateTimeProvider,
            Dorlavex.Master.Databases.Design.IGroupingService designService,
            IGroupingContext groupingContext,
            IGroupingDimensionContext groupingDimensionContext,
            ISourceContext sourceContext
        )
        {
            _appGeneratedDataContext = appGeneratedDataContext;
            _appGeneratedItemService = appGeneratedItemService;
            _databaseMetadataProvider = databaseMetadataProvider;
            _dateTimeProvider = dateTimeProvider;
            _groupingContext = groupingContext;
            _groupingDimensionContext = groupingDimensionContext;
            _designService = designService;
            _sourceContext = sourceContext;
        }

        /// <summary>
        /// There is one source per database, found again by this name; database 7 gives
        /// "Dorlavex_GroupingSource_7".
        /// </summary>
        private static string GetSourceName(int databaseId) => $"Dorlavex_GroupingSource_{databaseId}";
        private static string GetItemName(Guid parentDimensionGlobalId) => $"ParentDimension_{parentDimensionGlobalId}";

        /// <summary>
        /// Order matters here. The data row supplies data.ID to the item, the item id feeds the
        /// design request, and the design's correlation id is stored as DesignID so later updates
        /// can address the same design.
        /// </summary>
        public Grouping CreateGrouping(int databaseId, Guid parentDimensionGlobalId, GroupingDimension groupingDimension)
        {
            var parentDimension = GetDimension(databaseId, parentDimensionGlobalId);
            var source = GetOrCreateSource(databaseId);
            var data = new AppGeneratedData { Type = AppGeneratedDataType.Grouping };
            _appGeneratedDataContext.Create(data);
            var columns = GetGroupingColumns(parentDimension, new GroupingDimension[] { groupingDimension }).ToArray();
            var item = _appGeneratedItemService.CreateAppGeneratedItem(SyncSourceId.From(source.ID), new CreateAppGeneratedItemRequest(AppGeneratedDataId.From(data.ID), SyncItemName.From(GetItemName(parentDimensionGlobalId)), new ColumnDefinitionCollection(columns)));
            // The key column name must match the code column produced by GetCodeColumn, or the
            // design would point at a column the item lacks.
            var result = _designService.CreateGrouping(DatabaseId.From(databaseId), parentDimensionGlobalId, new Design.GroupingRequest(item.Id.Value, SqlColumnName.From("ParentDimensionEntityCode"), new[] { GetChildDimensionRequest(groupingDimension) }));
            var grouping = new Grouping
            {
                DatabaseID = databaseId,
                DimensionGlobalID = parentDimensionGlobalId,
                AppGeneratedDataID = data.ID,
                SourceID = source.ID,
                ItemID = item.Id.Value,
                DesignID = result.Value.CorrelationId,
                Modified = _dateTimeProvider.GetDateTimeOffsetUtcNow()
            };
            _groupingContext.Create(grouping);
            // Links the dimension to the grouping just stored through grouping.ID before the
            // dimension itself is saved.
            groupingDimension.GroupingID = grouping.ID;
            _groupingDimensionContext.Create(groupingDimension);
            return grouping;
        }
        
        /// <summary>
        /// Used after a grouping dimension is added, renamed or deleted. Columns are rebuilt from
        /// all current dimensions in ID order, and the design is then redrawn from that same array,
        /// so item and design agree.
        /// </summary>
        public void UpdateItem(int groupingId)
        {
            var grouping = _groupingContext.Get(groupingId);
            var dimensions = GetOrderedDimensions(_groupingDimensionContext.GetByGroupingID(grouping.ID)).ToArray();
            var columns = new ColumnDefinitionCollection(GetGroupingColumns(GetDimension(grouping.DatabaseID, grouping.DimensionGlobalID), dimensions));
            _appGeneratedItemService.UpdateAppGeneratedItem(SyncSourceId.From(grouping.SourceID), SyncItemId.From(grouping.ItemID), new UpdateAppGeneratedItemRequest(AppGeneratedDataId.From(grouping.AppGeneratedDataID), columns));
            UpdateDesign(grouping, dimensions);
        }
        
        /// <summary>
        /// Refreshes only the design side, leaving the sync item's columns as they are.
        /// </summary>
        public void UpdateDesign(int groupingId)
        {
            var grouping = _groupingContext.Get(groupingId);
            var dimensions = GetOrderedDimensions(_groupingDimensionContext.GetByGroupingID(groupingId));
            UpdateDesign(grouping, dimensions);
        }

        private void UpdateDesign(Grouping grouping, IEnumerable<GroupingDimension> groupingDimensions)
        {
            // Orders again even if the caller already did, so this overload accepts any sequence.
            var childDimensions = GetOrderedDimensions(groupingDimensions).Select(GetChildDimensionRequest);
            var groupingRequest = new Design.GroupingRequest(grouping.ItemID, SqlColumnName.From("ParentDimensionEntityCode"), childDimensions);
            _designService.UpdateGrouping(DatabaseId.From(grouping.DatabaseID), grouping.DimensionGlobalID, grouping.DesignID, groupingRequest);
            UpdateModified(grouping);
        }
        
        public void UpdateModified(int groupingId) => UpdateModified(_groupingContext.Get(groupingId));
        
        /// <summary>
        /// Every design update ends here, and GroupingService also calls the public overload after
        /// mapping changes, so Modified marks the latest of either.
        /// </summary>
        private void UpdateModified(Grouping model)
        {
            model.Modified = _dateTimeProvider.GetDateTimeOffsetUtcNow();
            _groupingContext.Update(model);
        }

        /// <summary>
        /// Reuses the database's grouping source when one with the derived name exists; otherwise
        /// it creates an internal managed source marked available.
        /// </summary>
        private SourceDto GetOrCreateSource(int databaseId)
        {
            var name = GetSourceName(databaseId);
            var sourceEntity = _sourceContext.TryGetByName(name);
            if (sourceEntity == null)
            {
                sourceEntity = new SourceDto
                {
                    Name = name,
                    Type = nameof(SourceType.InternalManaged),
                    Status = Dorlavex.Constants.Sync.Constants.SourceStatuses.AVAILABLE
                };
                _sourceContext.Create(sourceEntity);
            }
            return sourceEntity;
        }
        
        public static IEnumerable<GroupingDimension> GetOrderedDimensions(IEnumerable<GroupingDimension> dimensions)
        {
            return dimensions.OrderBy(d => d.ID);
        }

        private static Design.ChildDimensionRequest GetChildDimensionRequest(GroupingDimension groupingDimension) => new(
            DimensionName.From(groupingDimension.Name),
            SqlColumnName.From(GetDimensionColumnName(groupingDimension))
        );

        /// <summary>
        /// The SQL column name is the dimension name itself, which is why GroupingService rejects
        /// names that clash with existing dimensions, mapping columns or reserved words.
        /// </summary>
        public static string GetDimensionColumnName(GroupingDimension dimension) => dimension.Name;

        /// <summary>
        /// Sync data type code for text columns, shared by grouping dimension columns and
        /// non-numeric parent codes.
        /// </summary>
        private static readonly string s_columnTextType = "U255";

        private static IEnumerable<ColumnDefinition> GetGroupingColumns(Dimension parentDimension, IEnumerable<GroupingDimension> groupingDimensions)
        {
            // The parent code column always comes first, followed by one column per grouping
            // dimension in the given order; dimensions Region and Tier give
            // ParentDimensionEntityCode, Region, Tier.
            return new[] { GetCodeColumn(parentDimension) }.Concat(groupingDimensions.Select(d => new ColumnDefinition(SqlColumnName.From(d.Name), SyncDataType.From(s_columnTextType))));
        }

        /// <summary>
        /// Numeric parent dimensions get type "N"; every other metadata type uses the text type.
        /// </summary>
        private static ColumnDefinition GetCodeColumn(Dimension dimension) => new(SqlColumnName.From("ParentDimensionEntityCode"), SyncDataType.From(dimension.Type == Dorlavex.Database.Metadata.Property.DataType.Number ? "N" : s_columnTextType));

        /// <summary>
        /// Single throws when the global id is absent from the database metadata or matches more
        /// than once.
        /// </summary>
        private Dimension GetDimension(int databaseId, Guid dimensionGlobalId) => _databaseMetadataProvider.GetMetadata(databaseId).Dimensions.Single(d => d.GlobalID == dimensionGlobalId);
    }
}
