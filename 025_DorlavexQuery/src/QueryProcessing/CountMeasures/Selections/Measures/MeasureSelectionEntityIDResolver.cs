/*
 * Finds the IDs of entities in a measure's dimension whose aggregated measure values meet a set of
 * numeric conditions. It builds SQL selecting ID from that dimension's entity table, joined to the
 * summary view, grouped by ID. A HAVING clause holds one comparison for each measure selection.
 * Count measures compare a distinct count of a Branch_ column. Standard measures compare the sum
 * expression supplied by the injected handler. The rendered SQL runs on the connection, and the
 * IDs come back as a set.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Dorlavex.Query.QueryProcessing.CountMeasures.Measures;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using DorlavexCube = Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures.CountMeasures;
using Shared.CQS;
using Shared.Sql.Connection;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures
{
    internal class MeasureSelectionEntityIDResolver
    {
        public MeasureSelectionEntityIDResolver(QuotedIdentifier databaseName,
            IWrappedDBConnection dbConnection,
            MetadataLookupHelper lookupHelper,
            IQueryHandler<GetExpressionForSumOfMeasureQuery, IQueryFragment> getExpressionForSumOfMeasure)
        {
            DatabaseName = databaseName;
            Connection = dbConnection;
            LookupHelper = lookupHelper;
            GetExpressionForSumOfMeasure = getExpressionForSumOfMeasure;
        }

        IWrappedDBConnection Connection { get; }
        QuotedIdentifier DatabaseName { get; }
        MetadataLookupHelper LookupHelper { get; }

        IQueryHandler<GetExpressionForSumOfMeasureQuery, IQueryFragment> GetExpressionForSumOfMeasure { get; }

        public ISet<int> Handle(MeasureSelectionEntityIDResolverQuery query)
        {
            var conditionList = GetConditionList(query.MeasureSelectionIdentifier,
                                                 query.Selections);
            var expression = new AndConditionList();
            expression.EmbedExpression(conditionList);
            // The join targets the summary view and carries the join statements the caller says
            // are required to reach it.
            var join = new Join(query.SummaryView)
                           {
                               JoinStatement = query.RequiredJoinStatements
                           };

            // Grouping by ID lets the HAVING comparisons test aggregates for each entity. For
            // example, a count measure whose dimension ID is 7, with GreaterThan and value 5,
            // yields having count(distinct Branch_7) > 5.
            var sqlString = ConvertQueryFragmentToString.ForQueryFragment(new StructuredSelect(new FullyQualifiedDataEntityReference(DatabaseName,
                                                                                                                                     DorlavexCube.EntityTable.ForDimensionId(
                                                                                                                                         LookupHelper
                                                                                                                                            .GetDimensionId(query.MeasureSelectionIdentifier.MeasureDimension))))
               .WithSelect(Select.ForExpression(new QuotedIdentifier("ID")))
               .WithHaving(new Having(conditionList))
               .WithJoin(join)
               .WithGroupBy(new GroupBy(new QuotedIdentifier("ID"))));

            return new HashSet<int>(Connection.List<int>(sqlString));
        }

        /// <summary>
        /// NotSpecified combines the comparisons with AND, so an entity must meet every one. Any
        /// other restriction condition uses OR, so meeting one is enough.
        /// </summary>
        FragmentCollection CreateConditionListForSelection(MeasureSelectionIdentifier measureSelectionIdentifier)
        {
            if (measureSelectionIdentifier.Condition
             == Dorlavex.QueryModels.RestrictionCondition.NotSpecified)
                return new AndConditionList();
            return new OrConditionList();
        }

        /// <summary>
        /// One comparison is appended for each selection, in the order given; an empty sequence
        /// leaves the list empty.
        /// </summary>
        FragmentCollection GetConditionList(MeasureSelectionIdentifier measureSelectionIdentifier,
                                            IEnumerable<MeasureSelection> measureSelections)
        {
            var conditionList = CreateConditionListForSelection(measureSelectionIdentifier);
            foreach (var measureSelection in measureSelections)
            {
                conditionList.Append(GetExpressionForMeasureSelection(measureSelectionIdentifier,
                                                                      measureSelection));
            }

            return conditionList;
        }

        /// <summary>
        /// Produces the comparison measure-expression, operator, literal. A condition that
        /// GetComparisonTypeForCondition cannot map throws here.
        /// </summary>
        NumericComparison GetExpressionForMeasureSelection(MeasureSelectionIdentifier measureSelectionIdentifier,
                                                                    MeasureSelection measureSelection)
        {
            var measureExpression = GetExpressionForMeasureSelection(measureSelectionIdentifier);
            return new NumericComparison(GetComparisonTypeForCondition.Get(measureSelection.Condition),
                                         measureExpression,
                                         new StringContent(ToNumericLiteral(measureSelection.Value)));
        }

        /// <summary>
        /// Parsing and printing with the invariant culture means only a valid number reaches the
        /// SQL text. For example, "1e3" becomes "1000" and "12.50" stays "12.50", while non-numeric
        /// text throws FormatException.
        /// </summary>
        static string ToNumericLiteral(string value)
        {
            return decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture)
                          .ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// For count measures, the measure name is looked up as a dimension name, and its ID is put
        /// into the Branch_ column name. Other measures use the sum expression from the injected
        /// handler.
        /// </summary>
        IQueryFragment GetExpressionForMeasureSelection(MeasureSelectionIdentifier selectionIdentifier)
        {
            if (selectionIdentifier.MeasureType == MeasureType.CountMeasure)
                return new StringContent($"count(distinct Branch_{LookupHelper.GetDimensionId(selectionIdentifier.MeasureName)})");
            return GetExpressionForSumOfMeasure.Handle(new GetExpressionForSumOfMeasureQuery
            {
                MeasureName = selectionIdentifier.MeasureName
            });
        }
    }
}
