/*
 * Builds SQL fragments for count-measure queries from an OverallQueryStructure. These are the FROM
 * source (a summary view, referenced directly or wrapped in a month-to-date subquery), an
 * aggregated Quanta_All subquery, the join conditions that link that source to an entity table,
 * and display names for result columns. Both subquery paths wrap their result in brackets with the
 * alias t so it can serve as a derived table. Period filtering comes from the required period
 * indexes, or from GetMtdClause when month-to-date applies. The name helpers embed the total and
 * count placeholder tokens and resolve moment names through GetMomentName.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders.MonthToDate;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.QueryBuilder;
using Shared.CQS;
using Shared.Extensions;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders;

internal static class BuilderHelpers
{
    /// <summary>
    /// Token placed at the start of every generated total column name; count names nest
    /// CountPlaceholder inside it.
    /// </summary>
    private const string TotalPlaceholder = "~~Total~~";

    private const string CountPlaceholder = "~~Count~~";


    internal static IQueryFragment GetSummaryViewStatement(
        OverallQueryStructure structure,
        bool applyMtd)
    {
        // The view name depends on the dimensions in use and on the period type, so both branches
        // below need it first.
        var summaryView = GetSummaryView(structure);

        if (applyMtd)
        {
            // With month-to-date, the view is queried through a separate handler, and the result
            // is bracketed and aliased t. Without it, the fully qualified database.view reference
            // is returned unchanged.
            var resultsQuestionsQuery = new GetSummaryViewQueryForMonthToDate().Handle(
                new GetSummaryViewQueryForMonthToDateQuery()
                {
                    Period = structure.OverallQueryPeriod,
                    SummaryView = summaryView,
                    DatabaseName = new QuotedIdentifier(structure.DatabaseName)
                });

            return new FragmentCollection(
                    " ",
                    new BracketedExpression(resultsQuestionsQuery),
                    new StringContent("t"));
        }

        return new FullyQualifiedDataEntityReference(new QuotedIdentifier(
                structure.DatabaseName),
                summaryView);
    }

    public static IQueryFragment GetQuantaAllStatement(
        OverallQueryStructure structure,
        bool applyMtd)
    {
        // allColumns holds the grouping columns and feeds both SELECT and GROUP BY. It has the
        // stream id, the period column, and one column for each distinct dimension taken from
        // count scalars, selections and the structure's own DimensionID.
        var allColumns = new FragmentCollection();

        allColumns.Append(new QuotedIdentifier("StreamsId"));
        allColumns.Append(SummaryView.Columns.QuotedPeriodColumn(structure.OverallQueryPeriod.PeriodTypeId));

        var allDimensionIds = structure.CountScalars
            .Select(scalar => scalar.DimensionID)
            .Concat(structure.RequiredSelections.GetDimensionIds())
            .AppendSingle(structure.DimensionID)
            .Distinct();

        foreach (var dimensionId in allDimensionIds)
        {
            allColumns.Append(SummaryView.Columns.ForDimensionId(dimensionId));
        }

        var selectColumns = new FragmentCollection();
        selectColumns.AddAll(allColumns);

        // Each distinct measure scalar adds SUM(column) aliased to the same column name, so
        // aggregated rows keep their original column names. These sums go into SELECT only, not
        // into GROUP BY.
        foreach (var scalarId in structure.MeasureScalars.Select(scalar => scalar.DatabaseScalarID).Distinct())
        {
            var scalarColumn = SummaryView.Columns.ForMeasureId(scalarId);

            selectColumns.Append(
                new AliasedExpression(
                    new Sum(scalarColumn),
                    scalarColumn));
        }

        IQueryFragment whereExpression;
        // Without month-to-date, the period column is limited to the required period indexes; with
        // it, GetMtdClause adds a date cutoff for each interval.
        if (!applyMtd)
        {
            IQueryFragment standardWhereExpression = new In(
                SummaryView.Columns.QuotedPeriodColumn(structure.OverallQueryPeriod.PeriodTypeId),
                GetRequiredPeriodIndexesInOverallQueryPeriod.Get(structure.OverallQueryPeriod));

            whereExpression = standardWhereExpression;
        }
        else
        {
            whereExpression = GetMtdClause(structure, SummaryView.Columns.QuotedPeriodColumn(structure.OverallQueryPeriod.PeriodTypeId));
        }

        var quantaAllStatement = new StructuredSelect(
            GetQuantaAll(new QuotedIdentifier(structure.DatabaseName)))
            .WithSelect(Select.ForExpression(selectColumns))
            .WithGroupBy(new GroupBy(allColumns))
            .WithWhere(new Where(whereExpression));

        return new FragmentCollection(
                " ",
                new BracketedExpression(quantaAllStatement),
                new StringContent("t"));
    }

    public static FullyQualifiedDataEntityReference GetQuantaAll(QuotedIdentifier databaseName)
    {
        return new FullyQualifiedDataEntityReference(
            databaseName,
            new QuotedIdentifier(
                "Quanta_All"));
    }

    private static QuotedIdentifier GetSummaryView(OverallQueryStructure structure)
    {
        // Dimension ids are gathered without de-duplication, because the handler's SortedSet sorts
        // them and drops repeats. Unlike GetQuantaAllStatement, the structure's own DimensionID is
        // not added here.
        var dimensionIdsInPropertyColumns = structure.PropertyColumns.Select(c => c.DimensionID);
        var dimensionIdInScalarColumns = structure.CountScalars.Select(s => s.DimensionID);
        var dimensionIdsInSelections = structure.RequiredSelections.GetDimensionIds();

        var allDimensionIds = dimensionIdsInPropertyColumns.Concat(dimensionIdInScalarColumns).Concat(dimensionIdsInSelections);

        var summaryViewId = new GetSummaryView().Handle(new GetSummaryViewQuery()
        {
            PeriodTypeId = structure.OverallQueryPeriod.PeriodTypeId,
            DimensionIds = allDimensionIds
        });
        return summaryViewId;
    }

    internal static IQueryFragment GetJoinStreams(OverallQueryStructure structure)
    {
        // With exactly one distinct stream the filter is an equality; any other count, zero
        // included, produces an IN list.
        var availableStreamIds = structure.RequiredScalars.Scalars.Select(s => s.StreamID).Distinct().ToList();

        return availableStreamIds.Count == 1
            ? new Equals(
                    SummaryView.Columns.QuotedStreamId,
                    new SingleValue(availableStreamIds.First()))

              : new In(
                  SummaryView.Columns.QuotedStreamId,
                  availableStreamIds);
    }

    internal static IQueryFragment GetJoinPeriodIndexes(OverallQueryStructure structure, IQueryFragment periodColumn)
    {
        return new In(
                periodColumn,
                GetRequiredPeriodIndexesInOverallQueryPeriod.Get(structure.OverallQueryPeriod));
    }

    /// <summary>
    /// Returns an OR with one branch for each required interval, and each branch ANDs the
    /// interval's period indexes with an upper bound on Moment. The bound is Moment.Epoch plus
    /// End.Id months plus (current day - 2) days. For example, on the 15th, 13 days are added, and
    /// the result is emitted as a quoted dd-MMM-yyyy literal.
    /// </summary>
    private static IQueryFragment GetMtdClause(OverallQueryStructure structure, IQueryFragment periodColumn)
    {

        var orConditionList = new OrConditionList();
        foreach (var periodInterval in structure.OverallQueryPeriod.RequiredPeriodIntervals)
        {
            // Period column = ..., ..., ..., numbers...
            var inExpression = new In(
                                periodColumn,
                                ExpandStartAndEndIntoCommaSeparatedRangeString.GetNumbersInRange(
                                    periodInterval.Start.Id,
                                    periodInterval.End.Id));

            var momentEpoch = Moment.Epoch;
            var momentBasedOnPeriodIndex = momentEpoch.AddMonths(periodInterval.End.Id);
            var endOfPeriod = momentBasedOnPeriodIndex.AddDays(structure.CurrentDateTime.Day - 2);
            var numericComparison = new NumericComparison(NumericComparisonType.LessThanOrEqualTo, new QuotedIdentifier($"Moment"), new StringContent($"'{endOfPeriod:dd-MMM-yyyy}'"));

            // put them in the list with an and.
            orConditionList.Append(new AndConditionList(inExpression, numericComparison));
        }

        return orConditionList;
    }
    internal static QuotedIdentifier GeneratePropertyColumnSqlName(
        int dimensionID,
        int propertyID,
        bool isCode)
    {
        // Code properties map to the dimension's link field column; all other properties map to a
        // column named by property id.
        return new QuotedIdentifier(isCode ? $"Entity_{dimensionID}_LinkField" : $"Property_{propertyID}");
    }

    /// <summary>
    /// For measure Sales this gives "~~Total~~ (Sales)" when there are many measures, or "~~Total~~
    /// Sales" otherwise.
    /// </summary>
    internal static string GenerateTotalMeasureColumnName(string measureName, bool hasManyMeasures)
    {
        return (hasManyMeasures
            ? $"{TotalPlaceholder} ({measureName})"
            : ($"{TotalPlaceholder} {measureName}"));
    }

    internal static string GenerateTotalCountColumnName(string measureName)
    {
        return $"{TotalPlaceholder} ({CountPlaceholder} ({measureName}))";
    }

    /// <summary>
    /// With many measures the result is "moment (measure)". Otherwise it is the moment name alone,
    /// and ?? turns a null name into an empty string; ?? binds tighter than ?:, so it applies only
    /// to that branch.
    /// </summary>
    internal static string GenerateMeasureColumnName(
        string measureName,
        bool hasManyMeasures,
        Moment moment)
    {
        var momentName = GetMomentName(moment);

        return hasManyMeasures ? $"{momentName} ({measureName})" : momentName ?? "";
    }

    /// <summary>
    /// Same pattern as GenerateMeasureColumnName, but the measure is wrapped in the count token,
    /// e.g. "Jan (~~Count~~ (Sales))".
    /// </summary>
    internal static string GenerateCountColumnName(
        string measureName,
        bool hasManyMeasures,
        Moment moment)
    {
        var momentName = GetMomentName(moment);

        return hasManyMeasures ? $"{momentName} ({CountPlaceholder} ({measureName}))" : momentName ?? "";
    }

    internal static Join GenerateJoinAndConditions(
        OverallQueryStructure structure,
        IQueryFragment summaryViewExpression,
        QuotedIdentifier entityTable,
        IQueryFragment periodColumn)
    {
        // The entity table's ID must equal the summary view column for the structure's dimension.
        // Rows are further restricted to the required streams and period indexes.
        var joinConditions = new AndConditionList(
            new Equals(
                SummaryView.Columns.ForDimensionId(structure.DimensionID),
                new ColumnReference(entityTable, "ID")));

        joinConditions.Append(GetJoinStreams(structure));
        joinConditions.Append(GetJoinPeriodIndexes(structure, periodColumn));

        var join = new Join(summaryViewExpression)
            .WithConditionalList(joinConditions);

        // Selections become IN expressions with the current dimension passed in, and they are
        // added to the join statement after the conditional list.
        var selectionsInExpressions = new ConvertEntitySelectionsToInExpressions()
            .Handle(new ConvertEntitySelectionsToInExpressionsQuery()
            {
                CurrentDimensionId = structure.DimensionID,
                EntitySelections = structure.RequiredSelections
            });

        join.JoinStatement.AddAll(new FragmentCollection(selectionsInExpressions));

        return join;
    }

    internal static List<string> GetFormattingFromColumns(
       IList<PropertyColumn> propertyColumns,
       IList<MeasureColumn> measureColumns)
    {
        // Property formats come before measure formats, each kept in input order.
        return new List<string>()
            .Concat(propertyColumns
                .Select(c => c.Format))
            .Concat(measureColumns.Select(c => c.Format))
            .ToList();
    }

    /// <summary>
    /// Returns startIndex through endIndex inclusive. For example, (3, 5) gives [3, 4, 5], or [5,
    /// 4, 3] when reversed; a start greater than the end gives an empty list.
    /// </summary>
    internal static List<int> GenerateListOfPeriodIndexes(int startIndex, int endIndex, bool isReveresed)
    {
        // objective of this method is to generate a list of of period indexes, in order descending or ascending order

        var toReturn = new List<int>();
        for (var i = startIndex; i <= endIndex; i++)
        {
            toReturn.Add(i);
        }

        return isReveresed ? toReturn.OrderByDescending(i => i).ToList() : toReturn;
    }
    /// <summary>
    /// Uses the translation placeholder name, falling back to Name when the placeholder name is
    /// null, empty or whitespace.
    /// </summary>
    public static string GetMomentName(Moment moment)
    {
        return string.IsNullOrWhiteSpace(moment.NameWithTranslationPlaceholder)
            ? moment.Name
            : moment.NameWithTranslationPlaceholder;
    }
}
