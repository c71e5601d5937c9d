/*
 * Turns a dimension selection into a SQL condition fragment. Each property selection becomes an In
 * or NotIn test on a column, and these tests are joined into an And or Or list depending on the
 * selection's condition. A delegate chosen at construction can rewrite each column reference, for
 * example to qualify it by dimension. The default delegate returns the column unchanged.
 */
using System;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.Dimensions
{
    class DimensionEntitySelection
    {
        public DimensionEntitySelection(MetadataLookupHelper lookupHelper)
        {
            LookupHelper = lookupHelper;
            // The default ignores the dimension name and returns the column fragment as it is.
            GetColumnToReferenceInSelection = (_, column) => DefaultGetColumnForLookup(column);
        }

        /// <summary>
        /// The delegate receives the dimension name and the bare column fragment, and returns the
        /// fragment to use in the condition.
        /// </summary>
        public DimensionEntitySelection(MetadataLookupHelper lookupHelper, Func<string, IQueryFragment, IQueryFragment> getColumnToReferenceInSelection)
        {
            LookupHelper = lookupHelper;
            GetColumnToReferenceInSelection = getColumnToReferenceInSelection;
        }

        private MetadataLookupHelper LookupHelper { get; }
        private Func<string, IQueryFragment, IQueryFragment> GetColumnToReferenceInSelection { get; }

        /// <summary>
        /// For example, an And selection with Region in [A, B] and Code not in [X] gives
        /// And(In(Region column, [A, B]), NotIn(LinkField, [X])). When there are no property
        /// selections, the result is an empty list.
        /// </summary>
        public IQueryFragment GetConditionList(DimensionSelection selection)
        {
            var conditionList = CreateConditionListForSelection(selection);

            foreach (var propertySelection in selection.CurrentPropertySelections)
            {
                conditionList.Append(GetExpressionForPropertySelection(selection.DimensionName, propertySelection));
            }

            return conditionList;
        }

        private FragmentCollection CreateConditionListForSelection(DimensionSelection selection)
        {
            // Only RestrictionCondition.And produces an And list. Every other value falls back to
            // Or.
            return selection.Condition == RestrictionCondition.And
                ? (FragmentCollection) new AndConditionList()
                : new OrConditionList();
        }

        private BooleanExpression GetExpressionForPropertySelection(string dimensionName, PropertySelection propertySelection)
        {
            var columnName = GetColumnNameForLookup(dimensionName, propertySelection.PropertyName);
            var columnValues = propertySelection.Selections;

            // IsNot switches the test from membership to exclusion. The values passed are the same
            // in both cases.
            if (propertySelection.IsNot)
            {
                return new NotIn(columnName, columnValues);
            }

            return new In(columnName, columnValues);
        }

        private IQueryFragment GetColumnNameForLookup(string dimensionName, string propertyName)
        {
            // The exact, case-sensitive name "Code" maps to the quoted LinkField column. Any other
            // property name is resolved through the metadata lookup to a property id, and then to
            // that id's entity-table column.
            if (propertyName == "Code")
            { 
                return GetColumnToReferenceInSelection(dimensionName, new QuotedIdentifier("LinkField"));
            }
            else
            { 
                return  GetColumnToReferenceInSelection(dimensionName, EntityTable.Columns.ForPropertyId(LookupHelper.GetPropertyId(dimensionName, propertyName)));
            }
        }

        private IQueryFragment DefaultGetColumnForLookup(IQueryFragment columnName)
        {
            return columnName;
        }
    }
}
