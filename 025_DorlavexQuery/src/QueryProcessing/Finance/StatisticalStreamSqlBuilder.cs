/*
 * Builds SQL Server query text for statistical streams over the Quanta_All table. Each builder's
 * constructor fills lists of select expressions, entity table joins, WHERE conditions and GROUP BY
 * columns, and GetKeywordStreamSpecificQuery renders them as one aggregate query. The static Union
 * method wraps each builder's query in a named CTE. It then stacks row selects over those CTEs
 * with UNION: one row for the stat keyword and one for the average keyword, when each is present.
 * Average rows divide each summed column by a companion distinct-moment count column.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.Finance.QueryProcessing;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities;
using Dorlavex.Query.QueryProcessing.Finance.Handlers;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using static Shared.Extensions.SqlExtensions;

namespace Dorlavex.Query.QueryProcessing.Finance
{
    internal class StatisticalStreamSqlBuilder
    {
        private Measure Measure { get; }

        private Dimension MatrixDimension { get; }

        private IEnumerable<Dimension> LevelDimensions { get; }

        private IList<StatColumn> Columns { get; }

        private EntitySelections EntitySelections { get; }

        private DatabaseMetadata DatabaseMetadata { get; }


        /// <summary>
        /// Name of the level dimension whose column is filled with a literal rather than an entity
        /// value; that dimension gets no join and no GROUP BY entry.
        /// </summary>
        private string StatementDimension { get; }

        private StatKeyword StatKeyword { get; }

        private StatKeyword AvgKeyword { get; }

        private string QuotedDatabaseName => DatabaseMetadata.DatabaseName.QuoteIdentifier();

        /// <summary>
        /// Serves as the CTE name. It falls back to AvgKeyword's stream name when StatKeyword is
        /// null, so at least one keyword must be non-null or this throws. Example: stream Sales and
        /// measure Revenue give Sales-Revenue before quoting.
        /// </summary>
        private string QueryIdentifier => $"{(this.StatKeyword ?? this.AvgKeyword).StreamName}-{this.Measure.Name}".QuoteIdentifier();

        /// <summary>
        /// These four lists are filled only by the constructor's handlers and are read by
        /// GetKeywordStreamSpecificQuery.
        /// </summary>
        private List<string> Selections { get; } = new List<string>();

        private List<string> TableJoins { get; } = new List<string>();

        private List<string> WhereConditions { get; } = new List<string>();

        private List<string> GroupBy { get; } = new List<string>();

        /// <summary>
        /// In SQL Server this is a float literal for zero, used as the value of columns that have
        /// no stream.
        /// </summary>
        private const string ZERO_EXPONENT = "0E0";

        internal StatisticalStreamSqlBuilder(
            Measure measure,
            Dimension matrixDimension,
            IEnumerable<Dimension> levelDimensions,
            IList<StatColumn> columns,
            EntitySelections entitySelections,
            DatabaseMetadata databaseMetadata,
            string statementDimension,
            StatKeyword statKeyword,
            StatKeyword avgKeyword)
        {
            this.Measure = measure;
            this.MatrixDimension = matrixDimension;
            this.LevelDimensions = levelDimensions;
            this.Columns = columns;
            this.EntitySelections = entitySelections;
            this.DatabaseMetadata = databaseMetadata;
            this.StatementDimension = statementDimension;
            this.StatKeyword = statKeyword;
            this.AvgKeyword = avgKeyword;

            // HandleMeasure must run before HandleColumns, which calls MeasureProcessor.
            // HandleLevels must run before HandleColumns so level selections precede column
            // selections in the SELECT list.
            HandleMeasure();
            HandleMatrixMode();
            HandleLevels();
            HandleColumns();
            HandleSelections();
        }

        /// <summary>
        /// Takes a SQL boolean condition and returns the measure's value summed over matching rows,
        /// with COALESCE turning an empty sum into 0.
        /// </summary>
        private Func<string, string> MeasureProcessor { get; set; }

        private void HandleMeasure()
        {
            if (this.Measure.IsScalar)
            {
                // Single throws unless exactly one scalar carries the measure's name.
                int measureID = this.DatabaseMetadata.Scalars.Single(scalar => scalar.Name == this.Measure.Name).ID;
                this.MeasureProcessor = condition
                    => $"COALESCE(SUM(CASE WHEN {condition} THEN scalar_{measureID} ELSE 0 END), 0)";
                return;
            }

            // Formula measures are upper-cased so name matching ignores case, and each known
            // measure name in the formula is replaced by its scalar column. Example: PRICE*QTY
            // becomes scalar_3*scalar_7 when PRICE maps to scalar 3 and QTY to scalar 7.
            string normalizedFormula = this.Measure.Source.ToUpperInvariant();

            var measureToScalar = StatisticalStreamSqlBuilder.GetMeasureToScalarMap(
                this.DatabaseMetadata,
                normalizedFormula);

            this.MeasureProcessor = condition
                => $"COALESCE(SUM(CASE WHEN {condition} THEN "
                + $"{measureToScalar.Aggregate(normalizedFormula, (formula, pair) => formula.Replace(pair.Key, pair.Value))}"
                + $" ELSE 0 END), 0)";
        }

        private static Dictionary<string, string> GetMeasureToScalarMap(
            DatabaseMetadata databaseMetadata,
            string measureFormula)
        {
            var result = new Dictionary<string, string>();
            // Longest names are visited first. Contains is a substring test, so a name appearing
            // inside a longer name in the formula is also added. Add throws if two measures
            // upper-case to the same name.
            databaseMetadata.Measures.OrderByDescending(measure => measure.Name.Length).ForEach(measure =>
            {
                string measureNameNormalized = measure.Name.ToUpperInvariant();
                if (!measureFormula.Contains(measureNameNormalized))
                {
                    return;
                }

                int scalarId = new MetadataLookupHelper(databaseMetadata).GetMatchingScalar(measure).ID;
                result.Add(measureNameNormalized, $"scalar_{scalarId}");
            });

            return result;
        }

        private void HandleMatrixMode()
        {
            if (this.MatrixDimension == null)
            {
                return;
            }

            // Joins the matrix dimension's entity table so column conditions can filter on its
            // LinkField. It is not grouped, so matrix values split columns rather than rows.
            var tableName = $"Entity_{this.MatrixDimension.ID}";
            this.TableJoins.Add($"{this.QuotedDatabaseName}..{tableName} ON Branch_{this.MatrixDimension.ID} = {tableName}.ID");
        }

        private void HandleLevels()
        {
            // Each level dimension is paired positionally with a generated column name; Zip stops
            // at the shorter sequence.
            var columnNames = Utilities.GetLevelColumnNames(this.LevelDimensions.Count());
            var levelSelections = this.LevelDimensions.Zip(columnNames, (dimension, columnName) =>
                $"{(dimension.Name == this.StatementDimension ? $"'{dimension.Name?.Replace("'", "''")}'" : $"Entity_{dimension.ID}.LinkField")} '{columnName}'");

            this.Selections.AddRange(levelSelections);

            // Only non-statement dimensions are joined and grouped, because the statement literal
            // is constant across rows.
            this.LevelDimensions
                .Where(d => d.Name != this.StatementDimension)
                .ForEach(dimension =>
                {
                    int dimensionId = dimension.ID;
                    this.TableJoins.Add($"{this.QuotedDatabaseName}..Entity_{dimensionId} ON Branch_{dimensionId} = Entity_{dimensionId}.ID");
                    this.GroupBy.Add($"Entity_{dimensionId}.LinkField");
                });
        }

        private void HandleColumns()
        {
            // Append columns
            var columnsSelected = this.Columns.SelectMany(this.GetColumnSelection);
            this.Selections.AddRange(columnsSelected);
        }

        private List<string> GetColumnSelection(StatColumn column)
        {
            // A stream id of 0 yields zero value and count columns even without an average
            // keyword, keeping every column present in the CTE.
            if (column.StreamId == 0)
            {
                return new List<string>()
                {
                    $"{StatisticalStreamSqlBuilder.ZERO_EXPONENT} {column.Header.QuoteIdentifier()}",
                    $"{StatisticalStreamSqlBuilder.ZERO_EXPONENT} {(column.Header + "Count").QuoteIdentifier()}",
                };
            }

            // The conditions are ANDed together: moment range, stream id, and an optional matrix
            // link filter.
            List<string> conditions = new List<string>();
            string momentCondition = GenerateMomentConditional(column.Start, column.End);
            string streamCondition = $"StreamsID = {column.StreamId}";
            conditions.AddRange(new string[] { momentCondition, streamCondition });

            // The link filter applies only when the builder has a matrix dimension and the column
            // has criteria; otherwise the column covers every matrix entity.
            if (this.MatrixDimension != null && column.MatrixCriteria != null)
            {
                var linksToMatch = column.MatrixCriteria.Entities.Select(entity => $"'{entity.Link?.Replace("'", "''")}'");
                string matrixCondition = $"Entity_{this.MatrixDimension.ID}.LinkField IN ({linksToMatch.Join(", ")})";
                conditions.Add($"({matrixCondition})");
            }

            string conditionSql = conditions.Join(" AND ");
            var columnSelections = new List<string>();

            string columnTransform = $"{this.MeasureProcessor(conditionSql)} {column.Header.QuoteIdentifier()}";
            columnSelections.Add(columnTransform);

            // The count column is added only for average output, where it is the divisor in
            // GetKeywordSelection.
            if (this.AvgKeyword != null)
            {
                columnSelections.Add(StatisticalStreamSqlBuilder.GetColumnCountSelection(conditionSql, column));
            }

            return columnSelections;
        }

        private static string GetColumnCountSelection(string conditionSql, StatColumn column)
        {
            string countColumn = (column.Header + "Count").QuoteIdentifier();
            // Counts distinct Moment values, not rows, so several rows at the same moment count
            // once.
            string countTransform = $"COUNT(DISTINCT CASE WHEN {conditionSql} THEN Moment ELSE NULL END) {countColumn}";
            return countTransform;
        }

        private static string GenerateMomentConditional(DateTime start, DateTime end)
            => $"(Moment BETWEEN '{start:yyyy-MM-dd HH:mm:ss}' AND '{end:yyyy-MM-dd HH:mm:ss}')";

        private void HandleSelections()
        {
            if (this.EntitySelections == null)
            {
                return;
            }

            // Filters apply to raw Branch columns in WHERE. A dimension with no selected ids adds
            // no condition.
            foreach (int dimensionId in this.EntitySelections.GetDimensionIds())
            {
                var selections = this.EntitySelections.GetSelectionIds(dimensionId);
                if (selections.Any())
                {
                    this.WhereConditions.Add($"Branch_{dimensionId} IN ({string.Join(", ", selections)})");
                }
            }
        }

        /// <summary>
        /// In each tuple, Item1 is the builder, Item2 its columns, Item3 the stat keyword and Item4
        /// the average keyword.
        /// </summary>
        internal static string Union(
            (StatisticalStreamSqlBuilder Item1, StatColumn[] Item2, StatKeyword Item3, StatKeyword Item4)[] keywordGroupQueries,
            Dimension[] levelDimensions,
            string statementDimension)
        {
            var cteDeclarations = keywordGroupQueries
                .Select(keywordQueryGroup => keywordQueryGroup.Item1)
                .Select(streamSqlBuilder =>
                {
                    var cteDeclarationBase = streamSqlBuilder.QueryIdentifier;
                    var query = streamSqlBuilder.GetKeywordStreamSpecificQuery();
                    return $"{cteDeclarationBase} AS ( {query} )";
                }
                );

            // Each tuple yields up to two row selects. A tuple whose keywords are both null still
            // declares a CTE but adds no row.
            var queries = keywordGroupQueries.SelectMany(tuple =>
            {
                var streamSqlBuilder = tuple.Item1;
                var columns = tuple.Item2;
                var keyword = tuple.Item3;
                var averageKeyword = tuple.Item4;

                List<string> rowQueryResults = new List<string>();

                if (keyword != null)
                {
                    rowQueryResults.Add(
                        StatisticalStreamSqlBuilder.GetKeywordSelection(
                            streamSqlBuilder,
                            columns,
                            levelDimensions,
                            statementDimension,
                            keyword));
                }

                if (averageKeyword != null)
                {
                    rowQueryResults.Add(
                        StatisticalStreamSqlBuilder.GetKeywordSelection(
                            streamSqlBuilder,
                            columns,
                            levelDimensions,
                            statementDimension,
                            averageKeyword,
                            isAverage: true));
                }

                return rowQueryResults;
            });

            // Every UNION arm is built from the same levelDimensions, so the arms line up column
            // for column only when each tuple's columns match in count and order.
            return $"WITH {cteDeclarations.Join(", ")}"
                + $"{queries.Join(" UNION ")}";
        }

        internal string GetKeywordStreamSpecificQuery()
        {
            string query = $"SELECT {this.Selections.Join(", ")} ";

            var tables = new[] { $"{this.QuotedDatabaseName}..Quanta_All" }.Concat(this.TableJoins);
            query = $"{query} FROM {tables.Join(" INNER JOIN ")}";

            // Lists the distinct positive stream ids of the columns, so zero-stream placeholder
            // columns add nothing here.
            var conditionals = new[]
            {
                $"StreamsID IN ({string.Join(
                    ", ",
                    this.Columns.Select(c => c.StreamId).Where(id => id > 0).Distinct())})",
            }.Concat(this.WhereConditions);
            query = $"{query} WHERE {conditionals.Join(" AND ")}";
            // Without non-statement levels there is no GROUP BY, and the query returns a single
            // aggregate row.
            query = this.GroupBy.Any() ? $"{query} GROUP BY {this.GroupBy.Join(", ")}" : query;

            return query;
        }

        private static string GetKeywordSelection(
            StatisticalStreamSqlBuilder streamSqlBuilder,
            IEnumerable<StatColumn> columns,
            IList<Dimension> levelDimensions,
            string statementDimension,
            StatKeyword keyword,
            bool isAverage = false)
        {
            // Matches the name given to this builder's CTE in Union.
            var firstQueryIdentifier = streamSqlBuilder.QueryIdentifier;

            List<string> query = new List<string>();
            var levelColumnNames = Utilities.GetLevelColumnNames(levelDimensions.Count);
            var levelSelections = levelColumnNames
                .Select((string levelName, int i) => levelDimensions[i].Name == statementDimension
                    ? $"'{keyword.Function}' {$"'{levelName}'"}"
                    : $"{firstQueryIdentifier}.[{levelName}]");

            query.AddRange(levelSelections);

            var columnsSelected = columns.Select(column =>
            {
                var columnName = column.Header.QuoteIdentifier();
                if (!isAverage)
                {
                    return columnName;
                }

                var columnCount = (column.Header + "Count").QuoteIdentifier();
                // Divides the sum by the count, returning 0 when the count is 0. The result keeps
                // the header name so stat and average arms share column names.
                return $"(CASE WHEN {columnCount} = 0 THEN 0 ELSE {columnName}/{columnCount} END) {columnName}";
            });
            query.AddRange(columnsSelected);

            return $"SELECT {query.Join(", ")}"
                + " FROM "
                + $"{firstQueryIdentifier} ";
        }
    }
}
