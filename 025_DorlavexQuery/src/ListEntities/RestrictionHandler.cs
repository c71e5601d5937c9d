/*
 * Turns a normalized restriction into SQL fragments for listing one dimension's entities: joins to
 * other dimensions' entity tables and a WHERE condition. The restriction is expanded into
 * dimension selections. These are filtered to those on the current dimension plus those on its
 * parent, or on its children when the dimension is top-level. Each kept selection becomes a
 * condition, and all of them are ANDed into the WHERE. Joins are built only for a top-level
 * dimension or when the parent is restricted. Their direction depends on whether the joined
 * dimension is the parent.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using Dorlavex.Database.Metadata;
using Dorlavex.Query.Dimensions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using DorlavexCube = Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.RestrictionBased;
using Dorlavex.SharedModels;
using Shared.Sql.Connection;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Query.ListEntities
{
    internal class RestrictionHandler
    {
        internal RestrictionHandler(IWrappedDBConnection dbConnection, MetadataLookupHelper metadataLookupHelper)
        {
            DbConnection = dbConnection;
            LookupHelper = metadataLookupHelper;

            // Passing GetColumnForLookup lets the condition builder reference a dimension's
            // columns through that dimension's entity table.
            DimensionEntitySelectionConditionConstructor = new DimensionEntitySelection(LookupHelper, GetColumnForLookup);
        }

        private IWrappedDBConnection DbConnection { get; }

        private MetadataLookupHelper LookupHelper { get; }

        private DimensionEntitySelection DimensionEntitySelectionConditionConstructor { get; }

        internal (ExpressionCollection, Where) PopulateRestrictionRelatedComponents(
            NormalizedRestriction restrictionXml,
            string dimensionName,
            Dimension currentDimension)
        {
            var restrictionJoins = new ExpressionCollection();

            // With no restriction or no value, the caller gets no joins and a null WHERE, so
            // nothing is filtered.
            if (restrictionXml?.Value == null)
            {
                return (restrictionJoins, null);
            }

            var relevantDimensionSelections = GetApplicableDimensionSelections(restrictionXml, currentDimension).ToArray();

            // True when any relevant selection targets the current dimension's parent.
            var somethingIsExplicitlyRestrictedOnTheChildDimension =
                relevantDimensionSelections.Any(dimensionSelection =>
                    IsDimensionSelectionForParentDimensionOfCurrentDimension(dimensionSelection, currentDimension));

            // Joins are built for a top-level dimension, or for a child whose parent is
            // restricted; otherwise only the WHERE is produced.
            if (currentDimension.HasParent == false ||
                (somethingIsExplicitlyRestrictedOnTheChildDimension && relevantDimensionSelections.Any()))
            {
                foreach (var dimSelection in relevantDimensionSelections)
                {
                    // Selections on the current dimension need no join, because their conditions
                    // apply directly in the WHERE.
                    if (dimSelection.DimensionName == dimensionName)
                    {
                        continue;
                    }

                    var isDimensionSelectionForParentDimensionOfCurrentDimension =
                        IsDimensionSelectionForParentDimensionOfCurrentDimension(dimSelection, currentDimension);

                    var currentDimensionSelectionDimensionId = LookupHelper.GetDimensionId(dimSelection.DimensionName);

                    // For the parent case, the join field is the current dimension's own ID;
                    // otherwise it is the other dimension's ID.
                    var joinFieldInCurrentTable = isDimensionSelectionForParentDimensionOfCurrentDimension
                        ? currentDimension.ID
                        : currentDimensionSelectionDimensionId;

                    var joinTable = DorlavexCube.EntityTable.ForDimensionId(currentDimensionSelectionDimensionId);

                    var condition = new AndConditionList();

                    // For child 7 with parent 3, the entity table for 3 is joined where table 7's
                    // ID equals table 3's column for dimension 7. For a non-parent dimension, the
                    // unqualified column for that dimension equals the joined table's ID.
                    if (isDimensionSelectionForParentDimensionOfCurrentDimension)
                    {
                        condition.Append(new Equals(
                            new ColumnReference(DorlavexCube.EntityTable.ForDimensionId(currentDimension.ID), "ID"),
                            new ColumnReference(joinTable, DorlavexCube.EntityTable.Columns.ForDimensionId(joinFieldInCurrentTable))));
                    }
                    else
                    {
                        condition.Append(
                            new Equals(
                                DorlavexCube.EntityTable.Columns.ForDimensionId(joinFieldInCurrentTable),
                                new ColumnReference(joinTable, "ID")));
                    }

                    // Each joined table is fully qualified with the connection's quoted database
                    // name.
                    restrictionJoins.Append(
                        new Join(
                            new FullyQualifiedDataEntityReference(new QuotedIdentifier(DbConnection.DatabaseName),
                                joinTable))
                            .WithConditionalList(condition));
                }
            }

            // The WHERE also covers selections on the current dimension itself, and is null when
            // nothing is relevant.
            var where = relevantDimensionSelections.Any()
                ? new Where(GetDimensionRestrictions(relevantDimensionSelections))
                : null;

            return (restrictionJoins, where);
        }

        private FragmentCollection GetDimensionRestrictions(IEnumerable<DimensionSelection> dimensionSelections)
        {
            return CreateConditionListForSelection(dimensionSelections);
        }

        private IEnumerable<DimensionSelection> GetApplicableDimensionSelections(NormalizedRestriction restrictions, Dimension currentDimension)
        {
            var querySelections = new QuerySelections();
            // The restriction is expanded into a fresh QuerySelections and then narrowed to the
            // selections relevant to this dimension.
            new PopulateQuerySelectionsFromRestrictions().Handle(new PopulateQuerySelectionsFromRestrictionsCommand { QuerySelections = querySelections, Restriction = restrictions });

            return GetRelevantDimensionSelections(querySelections, currentDimension, LookupHelper);
        }

        private IEnumerable<DimensionSelection> GetRelevantDimensionSelections(QuerySelections querySelections, Dimension currentDimension,
            MetadataLookupHelper lookupHelper)
        {
            var currentSelections = querySelections.GetCurrentDimensionSelections();
            var isTopLevelDimension = currentDimension.HasParent == false;

            // Selections on the current dimension always count; the branch below adds either
            // children or the parent.
            var initialDimensionSelectionsForCurrentDimension = currentSelections
                .Where(dimensionSelection => dimensionSelection.DimensionName == currentDimension.Name);

            if (isTopLevelDimension)
            {
                // A top-level dimension also takes selections on dimensions whose ParentID equals
                // its ID, that is, its children.
                return initialDimensionSelectionsForCurrentDimension.Concat(
                    currentSelections
                        .Where(dimensionSelection => lookupHelper.GetDimension(dimensionSelection.DimensionName)
                                                         .ParentID == currentDimension.ID));
            }

            // A child dimension also takes selections on its parent.
            return initialDimensionSelectionsForCurrentDimension.Concat(currentSelections
                .Where(dimensionSelection => IsDimensionSelectionForParentDimensionOfCurrentDimension(dimensionSelection, currentDimension)));
        }

        private bool IsDimensionSelectionForParentDimensionOfCurrentDimension(DimensionSelection dimensionSelection, Dimension currentDimension)
        {
            return LookupHelper.GetDimension(dimensionSelection.DimensionName).ID == currentDimension.ParentID;
        }

        private FragmentCollection CreateConditionListForSelection(IEnumerable<DimensionSelection> dimensionSelection)
        {
            // The conditions are ANDed, so an entity must satisfy every selection at once.
            var conditionList = new AndConditionList();
            foreach (var dimensionSel in dimensionSelection)
            {
                var condition = DimensionEntitySelectionConditionConstructor.GetConditionList(dimensionSel);

                conditionList.Append(condition);
            }

            return conditionList;
        }

        private IQueryFragment GetColumnForLookup(string dimensionName, IQueryFragment columnName)
        {
            // Resolves the dimension name to its ID, then qualifies the column with that
            // dimension's entity table.
            return new ColumnReference(DorlavexCube.EntityTable.ForDimensionId(LookupHelper.GetDimensionId(dimensionName)), columnName);
        }
    }
}
