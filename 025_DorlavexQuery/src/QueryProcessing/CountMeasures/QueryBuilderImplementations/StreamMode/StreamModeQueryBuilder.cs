/*
 * Turns a stream-mode QueryBuilderQuery into the main SQL, the totals SQL and the column
 * formatting for one query. It first derives the current and previous period ranges from the query
 * period and current date, wraps the database metadata in a lookup helper and collects the
 * variance stream names. It then hands all of that to ConstructOverallQueryStructure. The
 * resulting structure is completed with common properties, read by the main and total SQL builders
 * and by the formatting helper, and returned alongside their output. The connection given to the
 * constructor is passed into the structure step, where entity selections are generated.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Database.Metadata;
using Dorlavex.Query;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders;
using Dorlavex.QueryModels;
using Shared.Sql.Connection;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.StreamMode
{
    internal class StreamModeQueryBuilder : IQueryBuilder
    {
        public StreamModeQueryBuilder(IWrappedDBConnection dbConnection)
        {
            DBConnection = dbConnection;
        }

        private IWrappedDBConnection DBConnection { get; }

        public IQueryBuilderResult Handle(QueryBuilderQuery query)
        {
            var structure = ConstructStructure(query);
            // Common properties are applied to the structure before either SQL builder runs, so
            // both builders read the same completed structure.
            SetCommonPropertiesForStructure.ForQueryBuilderQuery(structure, query);

            // Main and total SQL are built from the same structure instance, and that instance is
            // also returned in the result next to the SQL built from it.
            var mainSql = new MainSqlBuilder().Handle(structure);
            var totalsSql = new TotalSqlBuilder().Handle(structure);
            // Formatting is taken from the property columns and the measure columns together,
            // after the SQL is built, and needs no SQL output.
            var formatting = BuilderHelpers.GetFormattingFromColumns(structure.PropertyColumns, structure.MeasureColumns);

            return new QueryBuilderResult
            {
                MainSql = mainSql,
                TotalSql = totalsSql,
                Formatting = formatting,
                QueryStructure = structure
            };
        }

        private OverallQueryStructure ConstructStructure(QueryBuilderQuery query)
        {
            // Both period ranges come from the same query period, current date and database period
            // types; only the handler differs, so the previous range is worked out relative to the
            // same current date.
            var currentPeriodStartAndEnd = GetCurrentPeriodStartAndEnd(query.DatabaseMetadata, query.QueryPeriod, query.CurrentDate);
            var previousPeriodStartAndEnd = GetPreviousPeriodStartAndEnd(query.DatabaseMetadata, query.QueryPeriod, query.CurrentDate);
            var metadataLookup = new MetadataLookupHelper(query.DatabaseMetadata);
            // Only the names of the variance streams are kept; the stream objects themselves are
            // not passed on.
            var varianceStreamsNames = GetVarianceStreamsNames(query.Query.View.VarianceStreams);

            var structure = new ConstructOverallQueryStructure().Handle(
                new ConstructOverallQueryStructureQuery
                {
                    Query = query.Query,
                    DimensionID = metadataLookup.GetDimensionId(query.Query.View.Dimension),
                    CurrentPeriodStartAndEnd = currentPeriodStartAndEnd,
                    PreviousPeriodStartAndEnd = previousPeriodStartAndEnd,
                    StreamName = query.Query.View.Stream,
                    VarianceStreamNames = varianceStreamsNames,
                    MeasureFormattingProvider = query.MeasureFormattingProvider,
                    MetadataLookupHelper = metadataLookup,
                    PeriodTypeID = query.QueryPeriod.PeriodTypeID,
                    DBConnection = DBConnection,
                    Restrictions = query.Restriction,
                    QueryFlags = query.QueryFlags
                });

            return structure;
        }

        private PeriodStartAndEnd GetCurrentPeriodStartAndEnd(DatabaseMetadata databaseMetadata, IDefinedPeriod queryPeriod, DateTime currentDate)
        {
            var result = new DetermineCurrentPeriodStartAndEnd().Handle(
                new DeterminePeriodStartAndEndQuery
                {
                    QueryPeriod = queryPeriod,
                    CurrentDate = currentDate,
                    DatabasePeriodTypes = databaseMetadata.PeriodTypes
                });

            return result;
        }

        private PeriodStartAndEnd GetPreviousPeriodStartAndEnd(DatabaseMetadata databaseMetadata, IDefinedPeriod queryPeriod, DateTime currentDate)
        {
            var result = new DeterminePreviousPeriodStartAndEnd().Handle(
                new DeterminePeriodStartAndEndQuery
                {
                    QueryPeriod = queryPeriod,
                    CurrentDate = currentDate,
                    DatabasePeriodTypes = databaseMetadata.PeriodTypes
                });

            return result;
        }

        /// <summary>
        /// Copies stream names in list order; for example, variance streams named A and B give [A,
        /// B]. An empty list gives an empty result, and a null list throws when Count is read.
        /// </summary>
        private static List<string> GetVarianceStreamsNames(List<QueryModels.QueryXml.Stream> streams)
        {
            var result = new List<string>();

            for (int i = 0; i < streams.Count; i++)
            {
                result.Add(streams[i].Name);
            }
            return result;
        }
    }
}
