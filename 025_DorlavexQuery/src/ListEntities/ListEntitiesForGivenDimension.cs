/*
 * Answers a query that lists the entities of one dimension. Handle checks access and that the
 * dimension exists, then builds a grouped SELECT through CreateSelect and maps each returned row
 * to a result. CreateSelect selects LinkField first, then one column per property when there are
 * several. It adds FilterHandler's activity join and having, and RestrictionHandler's joins and
 * where clause. Row mapping relies on that column order.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Shared.CQS;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;

namespace Dorlavex.Query.ListEntities
{
    public class ListEntitiesForGivenDimension : IQueryHandler<ListEntitiesForGivenDimensionQuery, IList<DatabaseEntityAndPropertiesResult>>
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public ListEntitiesForGivenDimension(IWrappedDBConnection dbConnection, DatabaseMetadata databaseMetadata)
        {
            DbConnection = dbConnection;
            LookupHelper = new MetadataLookupHelper(databaseMetadata);
        }

        private IWrappedDBConnection DbConnection { get; }

        private MetadataLookupHelper LookupHelper { get; }

        public IList<DatabaseEntityAndPropertiesResult> Handle(ListEntitiesForGivenDimensionQuery query)
        {
            Dimensions.UserHasAccessToDimension.Check(query.DimensionName, (RestrictionXml)query.Restrictions);

            if (!LookupHelper.HasDimension(query.DimensionName))
            {
                throw new NotValidException("Dimension", "Dimension", $"Dimension '{query.DimensionName}' does not exist.");
            }

            var dimension = LookupHelper.GetDimension(query.DimensionName);
            // With more than one property, property columns follow LinkField in each row, which
            // changes both the display name and the property mapping below.
            var isMultiPropertyDimension = dimension.Properties.Count > 1;
            var structuredSelect = CreateSelect(dimension, query);

            try
            {
                var result = DbConnection.DataTable(structuredSelect.ForQueryFragment());
                var list = new List<DatabaseEntityAndPropertiesResult>();

                foreach (DataRow row in result.AsEnumerable())
                {
                    // For LinkField "17" and a first property column "North", the name is "(17)
                    // North". A single-property dimension uses the LinkField text alone.
                    var name = isMultiPropertyDimension ?
                        $"({row[0]}) {row[1]}" :
                        row[0].ToString();
                    // The first property by position is skipped, and the i-th remaining property
                    // reads column i+1 because column 0 is LinkField. This assumes the order
                    // matches the columns appended in CreateSelect. DBNull becomes null. The
                    // projection is deferred, so it reads from row whenever it is enumerated.
                    var properties = dimension.Properties
                        .Where((_, idx) => idx != 0)
                        .Select((p, idx) => new DatabaseEntityProperty(p.Name, row.ItemArray[idx + 1] == DBNull.Value ? null : row.ItemArray[idx + 1].ToString()));
                    // Value is always the raw LinkField text, even when Name carries the "(x) y"
                    // form.
                    list.Add(new DatabaseEntityAndPropertiesResult(name, row[0].ToString(), properties));
                }

                return list;
            }
            catch (Exception e)
            {
                // The failure is logged with the dimension name and then thrown again to the
                // caller.
                Logger.Error(e, "An error occurred on listing the entities for dimension '{dimension}'.", query.DimensionName);
                throw e;
            }
        }

        private StructuredSelect CreateSelect(Dimension dimension, ListEntitiesForGivenDimensionQuery query)
        {
            var entityTable = EntityTable.ForDimensionId(dimension.ID);
            var fragmentCollection = new FragmentCollection();
            // GetMeasure is called only when a measure name is given; otherwise 0 is passed to the
            // filter.
            var measureId = string.IsNullOrEmpty(query.MeasureName) ? 0 : LookupHelper.GetMeasure(query.MeasureName).ID;

            // LinkField is always the first selected column, which is why rows are read at index
            // 0.
            fragmentCollection.Append(new ColumnReference(entityTable, new QuotedIdentifier("LinkField")));

            if (dimension.Properties.Count > 1)
            {
                // Properties with ID 0 get no column of their own.
                foreach (var property in dimension.Properties.Where(p => p.ID != 0))
                {
                    fragmentCollection.Append(new ColumnReference(entityTable, EntityTable.Columns.ForPropertyId(property.ID)));
                }
            }

            var structuredSelect = new StructuredSelect(new FullyQualifiedDataEntityReference(new QuotedIdentifier(DbConnection.DatabaseName), entityTable))
                .WithSelect(Select.ForExpression(fragmentCollection));

            // Both values are null when the activity filter is "Opportunities".
            var (join, having) = FilterHandler.PopulateFilterComponents(query, entityTable, dimension, DbConnection.DatabaseName, measureId);

            RestrictionHandler restrictionHandler = new(DbConnection, LookupHelper);
            var (joinsCollection, whereCondition) = restrictionHandler.PopulateRestrictionRelatedComponents(query.Restrictions, dimension.Name, dimension);

            // The activity join is added ahead of the restriction joins, so their order in the SQL
            // follows this sequence.
            var joinsCollectionToAppend = new ExpressionCollection();

            if (join != null)
            {
                joinsCollectionToAppend.Append(join);
            }

            if (joinsCollection.Fragments.Any())
            {
                joinsCollectionToAppend.AddAll(joinsCollection);
            }

            // WithJoins is only called when at least one join exists.
            if (joinsCollectionToAppend.Fragments.Any())
            {
                structuredSelect.WithJoins(joinsCollectionToAppend);
            }

            if (whereCondition != null)
            {
                structuredSelect.WithWhere(whereCondition);
            }

            // The query groups by exactly the selected columns. Each entity row therefore appears
            // once, and the HAVING sum is computed per entity.
            structuredSelect.WithGroupBy(new GroupBy(fragmentCollection));

            if (having != null)
            {
                structuredSelect.WithHaving(having);
            }

            return structuredSelect;
        }
    }
}
