/*
 * Builds one union SQL query that fetches statistical stream values for a financial statement. The
 * handler first finds the level dimensions and the matrix dimension and checks them against the
 * restrictions. It removes columns with duplicate headers and works out a single period range that
 * covers every column. It then makes one SQL builder for each stream and measure pair among the
 * keywords, using the budget-mapped streams that the restrictions allow. It returns null when a
 * dimension is disallowed or no builder survives; otherwise it returns the SQL with a new ID and
 * the level names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Models;
using Dorlavex.Query.InternalResult;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.QueryXml;
using Moment = Dorlavex.QueryModels.QueryXml.Moment;
using Dorlavex.SharedModels;
using Shared.CQS;
using Shared.Sql.Connection;
using Dorlavex.SharedModels;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Shared.DateTimeProvider;
using Shared.Extensions;
using static Dorlavex.Query.QueryFlags;

namespace Dorlavex.Query.QueryProcessing.Finance.Handlers
{
    internal class CreateQueryForStatFunction : IQueryHandler<CreateQueryForStatFunctionQuery, StatisticalStreamQuery>
    {
        public StatisticalStreamQuery Handle(CreateQueryForStatFunctionQuery query)
        {
            var levelDimensions = GetLevelDimensions(query.DatabaseMetadata, query.OriginalQuery, query.Statement.TopLevelDimension, query.QueryFlags).ToArray();

            var matrixDimension = query.DatabaseMetadata.Dimensions.SingleOrDefault(d => d.Name == query.OriginalQuery.Matrix?.Dimension);

            // If any level dimension, or the matrix dimension when there is one, is outside the
            // restrictions, the whole statistical query is dropped.
            if ((levelDimensions.Concat(matrixDimension != null ? new[] { matrixDimension } : Enumerable.Empty<Dimension>())).Any(d => !IsValidDimension((RestrictionXml)query.Restrictions, d)))
            {
                return null;
            }

            // Keeps the first column for each header, so repeated headers produce one SQL column.
            var columns = query.Columns
                .GroupBy(column => column.Header)
                .Select(g => g.First())
                .ToList();

            // Needs at least one column, because Min and First inside throw on an empty list.
            var periodStartEnd = GetPeriodStartEnd(
                query.DatabaseMetadata,
                query.CurrentDateTimeProvider,
                query.DatabaseID,
                query.DefinedPeriodRetriever,
                columns);

            var statementDimensionName = query.Statement.TopLevelDimension;

            // Each stream and measure pair gets one builder. A pair is skipped when its measure is
            // disallowed or none of its streams is valid.
            var queries = query.Keywords
                .GroupBy(keyword => new { keyword.StreamName, keyword.MeasureName })
                .Select(keywordGroup => GetKeywordGroupQuery(query, columns, periodStartEnd, levelDimensions, matrixDimension, statementDimensionName, keywordGroup.ToArray()))
                .Where(t => t.Builder != null)
                .ToArray();

            if (!queries.Any())
            {
                return null;
            }

            // Combines the builders of all surviving groups into one statement, keyed by the level
            // dimensions and the statement dimension.
            var sql = StatisticalStreamSqlBuilder.Union(
                queries,
                levelDimensions,
                statementDimensionName);

            return new StatisticalStreamQuery
            {
                ID = Guid.NewGuid(),
                SQL = sql,
                Levels = levelDimensions.Select(l => l.Name).ToList(),
                StatementDimension = statementDimensionName
            };
        }

        private static (StatisticalStreamSqlBuilder Builder, StatColumn[] Columns, StatKeyword StatKeyword, StatKeyword AvgKeyword) GetKeywordGroupQuery(
            CreateQueryForStatFunctionQuery query,
            IEnumerable<Column> columns,
            PeriodStartAndEnd periodStartEnd,
            IEnumerable<Dimension> levelDimensions,
            Dimension matrixDimension,
            string statementDimensionName,
            IList<StatKeyword> keywordGroup)
        {
            // SingleOrDefault throws if two metadata measures share the keyword's measure name.
            var measure = query.DatabaseMetadata.Measures.SingleOrDefault(m => m.Name == keywordGroup.First().MeasureName);

            if (!IsValidMeasure((RestrictionXml)query.Restrictions, measure))
            {
                return (null, null, null, null);
            }

            // Maps the actuals key and each budget mapping name to its allowed stream. It is empty
            // when neither the actuals stream nor any variance stream passes the restrictions.
            var budgetToValidStreams = GetBudgetToValidStream(
                keywordGroup.First().StreamName,
                query.BudgetMappings,
                query.DatabaseMetadata,
                (RestrictionXml)query.Restrictions);

            if (!budgetToValidStreams.Any())
            {
                return (null, null, null, null);
            }

            // GroupJoin keeps every column, even one whose BudgetMappingName has no entry. That
            // column gets a null stream, so its StreamId becomes 0.
            var statColumns = columns
                .GroupJoin(
                    budgetToValidStreams,
                    c => c.BudgetMappingName,
                    p => p.Key,
                    (column, p) =>
                    {
                        var stream = p.FirstOrDefault().Value;
                        var streamType = stream?.Type;
                        // Balance streams read from the database MinDate, so their range covers
                        // all history up to the column end. Other streams start at the column's
                        // own start day.
                        var isBalance = streamType == "StatisticalBalance" || streamType == "StatisticalBalanceVariance";

                        var momentStart = column.DataPointBase.MomentStart;
                        var momentEnd = column.DataPointBase.MomentEnd;

                        var start = isBalance
                            ? query.DatabaseMetadata.MinDate
                            : new DateTime(momentStart.Year, momentStart.Month, momentStart.Day);

                        return new StatColumn
                        {
                            Header = column.Header,
                            StreamId = stream?.ID ?? 0,
                            MatrixCriteria = column.DataPointBase.MatrixCriteria,
                            Start = start,
                            End = (new DateTime(momentEnd.Year, momentEnd.Month, momentEnd.Day)).EndOfDayForSqlServer()
                        };
                    })
                .ToArray();

            // Entity selections come from the first dictionary entry: the actuals stream when it
            // is allowed, otherwise the first surviving variance stream.
            var streamSelections = GetStreamSelections(
                budgetToValidStreams.First().Value,
                query.OriginalQuery,
                query.DatabaseMetadata,
                query.Restrictions,
                periodStartEnd,
                query.Connection,
                query.QueryFlags);

            // Either keyword may be null when the group has no "stat" or no "avg" function.
            var statKeyword = keywordGroup.FirstOrDefault(k => k.FunctionName == "stat");
            var avgKeyword = keywordGroup.FirstOrDefault(k => k.FunctionName == "avg");

            var builder = new StatisticalStreamSqlBuilder(
                measure,
                matrixDimension,
                levelDimensions,
                statColumns,
                streamSelections,
                query.DatabaseMetadata,
                statementDimensionName,
                statKeyword,
                avgKeyword);

            return (builder, statColumns, statKeyword, avgKeyword);
        }

        private static PeriodStartAndEnd GetPeriodStartEnd(
            DatabaseMetadata databaseMetadata,
            ICurrentDateTimeProvider currentDateTimeProvider,
            int databaseId,
            IDefinedPeriodRetriever definedPeriodRetriever,
            IList<Column> columns)
        {
            // The earliest start and latest end over all columns, at day precision. For example,
            // columns for Jan 1–31 and Mar 1–31 give Jan 1 through the end of Mar 31.
            var globalMomentStart = columns.Min(
                    column =>
                    {
                        var momentStart = column.DataPointBase.MomentStart;

                        return new DateTime(momentStart.Year, momentStart.Month, momentStart.Day);
                    });
            var globalMomentEnd = columns.Max(
                    column =>
                    {
                        var momentEnd = column.DataPointBase.MomentEnd;

                        return (new DateTime(momentEnd.Year, momentEnd.Month, momentEnd.Day)).EndOfDayForSqlServer();
                    });

            // The period type comes from the first column only, and the synthetic column carries
            // it.
            var periodType = columns.First().DataPointBase.PeriodType;

            var globalColumn = new Column
            {
                DataPointBase = new DataPoint
                {
                    MomentStart = new Moment(globalMomentStart.Year, globalMomentStart.Month, globalMomentStart.Day),
                    MomentEnd = new Moment(globalMomentEnd.Year, globalMomentEnd.Month, globalMomentEnd.Day),
                    PeriodType = periodType
                }
            };

            // Resolves the defined period for the synthetic all-columns column. It is then
            // evaluated against the current date and the database period types.
            var definedPeriod = definedPeriodRetriever.RetrieveForColumn(globalColumn, databaseId);
            var periodStartEnd = new DetermineCurrentPeriodStartAndEnd().Handle(
                new DeterminePeriodStartAndEndQuery
                {
                    QueryPeriod = definedPeriod,
                    CurrentDate = currentDateTimeProvider.DateTimeNow,
                    DatabasePeriodTypes = databaseMetadata.PeriodTypes
                });

            return periodStartEnd;
        }

        private static IEnumerable<Dimension> GetLevelDimensions(DatabaseMetadata databaseMetadata, QueryXml query, string statementDimensionName, IQueryFlags queryFlags)
        {
            var statementDimension = databaseMetadata.Dimensions
                .Single(d => d.Name == statementDimensionName);

            var parentDimension = statementDimension.Parent;

            var layoutSingleDimensions = QueryXmlUtils.GetDimensions(query);

            // If the statement dimension is not in the layout, there are no level dimensions, and
            // the validity check in Handle then tests only the matrix dimension.
            if (!layoutSingleDimensions.Contains(statementDimensionName))
            {
                return Enumerable.Empty<Dimension>();
            }

            // Takes the layout dimensions before the statement dimension, then the statement
            // dimension and those after it up to its parent. Join keeps layout order. Example:
            // layout A,S,B,P,C with statement S and parent P gives A,S,B. Without
            // CalculationLevels only the first, A, is kept.
            return layoutSingleDimensions
                .TakeWhile(l => l != statementDimensionName)
                .Concat(layoutSingleDimensions.SkipWhile(l => l != statementDimensionName).TakeWhile(l => l != parentDimension))
                .Join(databaseMetadata.Dimensions, d => d, d => d.Name, (_, d) => d)
                .Take(query.View.FinancialStatement.CalculationLevels ? int.MaxValue : 1);
        }

        private static Dictionary<string, Dorlavex.Database.Metadata.Stream> GetBudgetToValidStream(string streamName, IEnumerable<BudgetMapping> budgetMappings, DatabaseMetadata databaseMetadata, RestrictionXml restrictions)
        {
            // The first entry pairs the actuals key with the stream name itself. Each budget
            // mapping adds its variance stream for that statistical stream. A null name, from a
            // mapping without a match, finds no stream in the Join and drops out. ToDictionary
            // throws when two surviving entries share a key.
            return (new[] { (BudgetMapping: "___ACTUALS___", StreamName: streamName) })
                .Concat(budgetMappings.Select(b => (BudgetMapping: b.Name, StreamName: b.StatisticalStreams.SingleOrDefault(s => s.StatisticalStream == streamName)?.StatisticalVarianceStream)))
                .Join(databaseMetadata.Streams.Where(s => IsValidStream(restrictions, s)), t => t.StreamName, s => s.Name, (t, s) => (BudgetMapping: t.BudgetMapping, Stream: s))
                .ToDictionary(t => t.BudgetMapping, t => t.Stream);
        }

        private static bool IsValidDimension(RestrictionXml restrictions, Dimension dimension)
        {
            // A null restriction, or an empty dimension list, allows every dimension.
            return restrictions == null
                || !restrictions.Dimensions.Any()
                || restrictions.Dimensions.Any(allowed => allowed.Name == dimension.Name);
        }

        private static bool IsValidMeasure(RestrictionXml restrictions, Dorlavex.Database.Metadata.Measure measure)
        {
            // A null restriction, or an empty measure list, allows every measure.
            return restrictions == null
                || !restrictions.Measures.Any()
                || restrictions.Measures.Any(allowed => allowed.Name == measure.Name);
        }

        private static bool IsValidStream(RestrictionXml restrictions, Dorlavex.Database.Metadata.Stream stream)
        {
            // A null restriction, or an empty stream list, allows every stream.
            return restrictions == null
                || !restrictions.Streams.Any()
                || restrictions.Streams.Any(allowed => allowed.Name == stream.Name);
        }

        private static EntitySelections GetStreamSelections(
            Dorlavex.Database.Metadata.Stream stream,
            QueryXml queryXml,
            DatabaseMetadata databaseMetadata,
            NormalizedRestriction restrictions,
            PeriodStartAndEnd periodStartAndEnd,
            IWrappedDBConnection dbConnection,
            IQueryFlags queryFlags)
        {
            // Passes PeriodTypeID 0 and the range from GetPeriodStartEnd. The stream ID limits the
            // selections to the chosen stream.
            return new GenerateRequiredEntitySelectionsForQuerySelections().Handle(
                new GenerateRequiredEntitySelectionsForQuerySelectionsQuery
                {
                    DatabaseMetadata = databaseMetadata,
                    DBConnection = dbConnection,
                    DatabaseName = new QuotedIdentifier(databaseMetadata.DatabaseName),
                    PeriodStartAndEnd = periodStartAndEnd,
                    PeriodTypeID = 0,
                    Query = queryXml,
                    Restrictions = restrictions,
                    StreamID = stream.ID,
                    QueryFlags = queryFlags
                });
        }
    }

    /// <summary>
    /// Carries every input the statistical handler reads. The collections start empty, while the
    /// other references must be set before Handle runs.
    /// </summary>
    internal class CreateQueryForStatFunctionQuery : IQuery<StatisticalStreamQuery>, IQuery<List<StatisticalStreamQuery>>
    {
        internal IList<StatKeyword> Keywords { get; set; } = new List<StatKeyword>();
        internal IList<BudgetMapping> BudgetMappings { get; set; } = new List<BudgetMapping>();
        internal IList<Column> Columns { get; set; } = new List<Column>();
        internal DatabaseMetadata DatabaseMetadata { get; set; }
        internal NormalizedRestriction Restrictions { get; set; }
        internal QueryXml OriginalQuery { get; set; }
        internal int DatabaseID { get; set; }
        internal IDefinedPeriodRetriever DefinedPeriodRetriever { get; set; }
        internal ICurrentDateTimeProvider CurrentDateTimeProvider { get; set; }
        internal IWrappedDBConnection Connection { get; set; }
        internal IQueryFlags QueryFlags { get; set; }
        internal StatementWithDetails Statement { get; set; }
    }
}
