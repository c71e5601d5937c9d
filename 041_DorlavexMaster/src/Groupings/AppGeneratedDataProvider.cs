/*
 * Builds app-generated data from a grouping: the metadata holds the grouping's ID and modified
 * time, and the data is a DataTable with one row per mapped entity. GetMetadata and GetData look
 * the grouping up through the grouping context and return None when it is absent.
 * GroupingToDataTable asks the database metadata provider for the grouping's parent dimension to
 * choose the type of the entity-code column, then adds one column per dimension in DesignService
 * order.
 */
using System;
using System.Data;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Abstractions.AppGeneratedItems;
using AppGeneratedData = Dorlavex.Master.Abstractions.AppGeneratedItems.AppGeneratedData;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Groupings
{
    public class AppGeneratedDataProvider : IAppGeneratedDataProvider
    {
        private readonly IGroupingContext _groupingContext;
        private readonly IDatabaseMetadataProvider _databaseMetadataProvider;

        public AppGeneratedDataProvider(
                IGroupingContext groupingContext,
                IDatabaseMetadataProvider databaseMetadataProvider)
        {
            _groupingContext = groupingContext;
            _databaseMetadataProvider = databaseMetadataProvider;
        }

        public Maybe<AppGeneratedMetadata> GetMetadata(AppGeneratedDataId appGeneratedDataId)
        {
            return _groupingContext
                .GetOrDefaultByAppGeneratedDataID(appGeneratedDataId.Value)
                .AsMaybe()
                .Map(GroupingToMetadata);
        }

        public Maybe<AppGeneratedData> GetData(AppGeneratedDataId appGeneratedDataId)
        {
            // Unlike GetMetadata, this uses the lookup that includes dimensions, since
            // GroupingToDataTable reads model.Dimensions and their Mappings.
            var grouping = _groupingContext.GetOrDefaultWithDimensionsByAppGeneratedDataID(appGeneratedDataId.Value);

            return grouping
                .AsMaybe()
                .Map(grouping => new AppGeneratedData(
                    metadata: GroupingToMetadata(grouping),
                    dataTable: GroupingToDataTable(grouping)));
        }

        private static AppGeneratedMetadata GroupingToMetadata(Grouping model) => new AppGeneratedMetadata(
            AppGeneratedDataId.From(model.AppGeneratedDataID),
            modified: model.Modified);

        private DataTable GroupingToDataTable(GroupingWithDimensions model)
        {
            var orderedDimensions = DesignService.GetOrderedDimensions(model.Dimensions).ToArray();

            // Single throws if the database metadata has no dimension, or more than one, with the
            // grouping's DimensionGlobalID.
            var parentDimension = _databaseMetadataProvider.GetMetadata(model.DatabaseID).Dimensions
                .Single(d => d.GlobalID == model.DimensionGlobalID);

            // Only Property.DataType.Number gives an int column; every other type is stored as
            // string.
            var parentDimensionColumnType = IsNumericType(parentDimension.Type) ?
                typeof(int) :
                typeof(string);

            var dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("ParentDimensionEntityCode", parentDimensionColumnType));
            // These columns are built with no type, so DataColumn makes them string columns.
            dataTable.Columns.AddRange(orderedDimensions.Select(DesignService.GetDimensionColumnName)
                .Select(name => new DataColumn(name)).ToArray());

            // Mappings from all dimensions are grouped by entity, so each entity gets one row,
            // whichever dimensions it is mapped in.
            foreach (var entityMappings in model.Dimensions
                .SelectMany(d => d.Mappings)
                .GroupBy(m => m.Entity))
            {
                var newDataRow = dataTable.NewRow();
                dataTable.Rows.Add(newDataRow);

                // The GroupJoin keeps every ordered dimension even when it has no mapping: for
                // entity E mapped to group G1 in dimension A but absent from B, the row gets E, A
                // = G1 and B = B.Unclassified. SingleOrDefault throws if one entity has two
                // mappings in the same dimension.
                var currentEntityValues = new[] { ("ParentDimensionEntityCode", entityMappings.Key) }
                    .Concat(orderedDimensions
                        .GroupJoin(
                            inner: entityMappings,
                            outerKeySelector: dimension => dimension.ID,
                            innerKeySelector: mapping => mapping.GroupingDimensionID,
                            resultSelector: (dimension, mappings) => (
                                columnName: DesignService.GetDimensionColumnName(dimension),
                                value: mappings.SingleOrDefault()?.Group ?? dimension.Unclassified)));

                foreach (var (column, value) in currentEntityValues)
                {
                    if (column == "ParentDimensionEntityCode" && IsNumericType(parentDimension.Type))
                    {
                        // A code that does not parse as an int, such as "A12", is stored as 0
                        // rather than failing.
                        newDataRow[column] = int.TryParse(value, out int v) ? v : 0;
                    }
                    else
                    {

                        newDataRow[column] = value;
                    }
                }
            }

            return dataTable;
        }

        public Maybe<IDataReader> GetDataReader(AppGeneratedDataId appGeneratedDataId)
        {
            return Maybe<IDataReader>.None;
        }

        private static bool IsNumericType(Property.DataType parentDimensionType)
        {
            return parentDimensionType == Property.DataType.Number;
        }
    }
}
