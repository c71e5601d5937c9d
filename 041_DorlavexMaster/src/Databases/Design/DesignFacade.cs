/*
 * Gives access to a project's design collections and routes data item and mapping operations to
 * the dimension and wrapper objects. Parent dimensions and dimensions share one NextIdGenerator
 * built from the project, while streams and measures get none. Column lists for mappings are read
 * through the connection cache each time a mapping is attempted.
 */
using CSharpFunctionalExtensions;
using Dorlavex.ETL;
using Dorlavex.Master.Databases.Design;
using Dorlavex.Master.Databases.Edit;
using Dorlavex.Master.Models.Project;
using Shared.Sql;
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Abstractions.DTO;

namespace Dorlavex.Master.Databases.Design
{
    internal class DesignFacade : IDesignFacade
    {
        private readonly ISyncSqlConnectionCache _connectionCache;

        internal DesignFacade(Project project, ISyncSqlConnectionCache connectionCache)
        {
            // One generator instance is passed to both dimension collections, so the ids they hand
            // out come from the same generator.
            var nextIdGenerator = new NextIdGenerator(project);

            ParentDimensions = new ParentDimensionCollection(project, nextIdGenerator);
            Dimensions = new DimensionCollection(project, nextIdGenerator);
            Streams = new StreamCollection(project);
            Measures = new MeasureCollection(project);

            _connectionCache = connectionCache;
        }

        public ParentDimensionCollection ParentDimensions { get; }

        public DimensionCollection Dimensions { get; }

        public StreamCollection Streams { get; }

        public MeasureCollection Measures { get; }

        public Result<DataItemWrapper> AddDataItem(AbstractDimension dimension, DataPoolItem dataPoolItem) => dimension.AddDataItem(dataPoolItem);

        public Result MapLinkField(DataItemWrapper fromDataItem, SqlColumnName fromColumnName, AbstractDimension toDimension) => 
            fromDataItem.MapLinkField(fromColumnName, toDimension, GetDataItemColumnsFunc());

        public Result Map(DataItemWrapper fromDataItem, SqlColumnName fromColumnName, ChildDimension toChildDimension)
        {
            // The parent dimension check runs first. Only if it passes does the wrapper validate
            // the column and add the mapping.
            return ValidateChildDimensionMapping(fromDataItem, toChildDimension)
                .Bind(() => fromDataItem.Map(fromColumnName, toChildDimension, GetDataItemColumnsFunc()));
        }

        private Result ValidateChildDimensionMapping(DataItemWrapper fromDataItem, ChildDimension toChildDimension)
        {
            // Example: if data item 7 sits in parent dimensions 2 and 5, a child with ParentId 5
            // passes and a child with ParentId 9 gets the second failure. A data item in no parent
            // dimension gets the first failure.
            var possibleParentDimensions = ParentDimensions.Where(parentDimension => parentDimension.DataItems.Any(di => di.Id == fromDataItem.Id));
            if (!possibleParentDimensions.Any())
            {
                return Result.Failure($"Data item {fromDataItem.Name} must belong to a parent dimension.");
            }
            else if (!possibleParentDimensions.Any(parentDimension => parentDimension.Id == toChildDimension.ParentId))
            {
                return Result.Failure($"Child dimension {toChildDimension.Name} must belong to the same data item parent dimension.");
            }

            return Result.Success();
        }

        private Func<string, IList<Column>> GetDataItemColumnsFunc()
        {
            // The connection is read from the cache each time the returned function is called, not
            // when the function is created.
            return tableName => _connectionCache.WrappedSqlConnection.GetColumns(tableName, "sync");
        }
    }
}
