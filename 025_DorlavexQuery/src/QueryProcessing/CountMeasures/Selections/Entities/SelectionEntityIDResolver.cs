/*
 * Resolves one dimension selection to entity IDs. It builds SQL that selects ID from the entity
 * table of the selection's dimension in the named database. A WHERE clause holds the conditions
 * DimensionEntitySelection builds. The fragment tree is rendered to text by
 * ConvertQueryFragmentToString, and the connection lists the integer results, which are returned
 * as a set.
 */
using System.Collections.Generic;
using System.Data.Common;
using Dorlavex.Query.Dimensions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using DorlavexCube = Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Shared.CQS;
using Shared.Sql.Connection;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities
{
    /// <summary>
    /// Resolves the IDs of all entities included by the selections.
    /// </summary>
    internal class SelectionEntityIDResolver : IQueryHandler<SelectionEntityIDResolverQuery, ISet<int>>
    {
        public SelectionEntityIDResolver(string databaseName,
            IWrappedDBConnection dbConnection,
            MetadataLookupHelper lookupHelper)
        {
            DatabaseName = databaseName;
            Connection = dbConnection;
            LookupHelper = lookupHelper;
        }

        IWrappedDBConnection Connection { get; }
        string DatabaseName { get; }
        MetadataLookupHelper LookupHelper { get; }

        public ISet<int> Handle(SelectionEntityIDResolverQuery query)
        {
            // The lookup helper maps the selection's dimension name to a dimension ID, and that ID
            // chooses the entity table. The database name is wrapped as a quoted identifier to
            // qualify the table.
            var sqlString = ConvertQueryFragmentToString.ForQueryFragment(new StructuredSelect(new FullyQualifiedDataEntityReference(new QuotedIdentifier(DatabaseName),
                                                                                                                                     DorlavexCube.EntityTable.ForDimensionId(LookupHelper
                                                                                                                                        .GetDimensionId(query.DimensionSelection.DimensionName))))
               .WithSelect(Select.ForExpression(new QuotedIdentifier("ID")))
               .WithWhere(new Where(new DimensionEntitySelection(LookupHelper).GetConditionList(query.DimensionSelection))));

            // The HashSet removes duplicate IDs and lets callers intersect results for each
            // dimension.
            return new HashSet<int>(Connection.List<int>(sqlString));
        }
    }
}
