/*
 * Runs one query request end to end and holds its results for the caller. Process works out the
 * sort column, applies guards and query tweaks, then either hands count-measure queries to
 * ExecuteCountMeasureQuery or builds a list of database queries. For the rest it runs the query
 * engine for each query on one open connection, executes the produced SQL and splits the leading
 * market, total and average rows off the main table. Results, SQL text and timings live in the
 * runner's public properties, so the caller reads them after Process returns, and Dispose drops
 * the tables. SQLUtilities separately rewrites SQL text so the denominator after each divide
 * operator is wrapped in nullif.
 */
using NLog;
using OpenTelemetry.Trace;
using Dorlavex.Database;
using Dorlavex.Query.InternalResult;
using Dorlavex.Query.Logging;
using Dorlavex.Query.QueryProcessing.QueryEngineExecution;
using Dorlavex.Query.QueryProcessing.SortColumn;
using Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions;
using Dorlavex.Query.QueryProcessing.SortColumn.ColumnMatching;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Dorlavex.Query.Extensions;
using Dorlavex.Query;
using Dorlavex.Query.Finance.QueryGeneration;
using Dorlavex.Query.Finance.QueryProcessing;
using Dorlavex.Query.QueryProcessing.CountMeasures;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryCustomiser;
using Dorlavex.Query.QueryProcessing.WorkingDaysFiltering;
using Dorlavex.Query.QueryProcessing.Expressions;
using Dorlavex.Query.MeasureFormatting;
using Dorlavex.Query.QueryProcessing.Transactions;
using Dorlavex.Query.Summary;
using Dorlavex.SharedModels;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared.DateTimeProvider;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;
using Dorlavex.QueryModels.Sorting;
using Dorlavex.Query.CQS.RetrieveQueryResultQuery;
using Dorlavex.Query.CQS.RetrieveDebugResultQuery;
using Dorlavex.Query.CQS.GetCustomXmlQuery;
using Shared.Logging.Destination;
using Shared.Sql.Connection;
using Tracing = Shared.Logging.Instrumentation.Tracing;

namespace Dorlavex.Query.QueryProcessing
{
    /// <summary>
    /// Process appends to Queries without clearing it first, except on its own SQL error retry, so
    /// calling Process twice on one runner carries the earlier queries forward.
    /// </summary>
    internal class QueryRunner : IDisposable
    {
        /// <summary>
        /// Set by the first Dispose so that later calls return at once.
        /// </summary>
        private bool alreadyDisposed;

        /// <summary>
        /// Copies the connection string, formatting provider, transaction count text and exception
        /// log from the context once, and builds the sort column services and expression guards
        /// that Process uses.
        /// </summary>
        public QueryRunner(IQueryContext queryContext, IQueryFlags queryFlags)
        {
            QueryContext = queryContext;
            QueryFlags = queryFlags;
            ConnectionString = QueryContext.MasterConnectionString;
            UserMeasureFormattingProvider = QueryContext.UserMeasureFormattingProvider;
            UserOrGlobalTranCount = QueryContext.UserOrGlobalTranCount;
            ExceptionLogDestination = QueryContext.ExceptionLogDestination;
            Queries = new List<DatabaseQuery>();
            SortColumnDescriptionService = new SortColumnDescriptionService(new DescriptorFactory());
            SortColumnIndexService = new SortColumnIndexService(new ColumnDescriptionCollectionMatcher());
            ColumnExpressionPrecedenceGuard = new ColumnExpressionPrecedenceGuard();
            TransFunctionGuard = new TransFunctionGuard();
        }

        public DataTable Average { get; private set; }
        public string CleanSQL { get; private set; }
        public QueryXml CustomXML { get; private set; }
        public List<string> Formatting { get; set; }
        public DataTable Main { get; set; }
        public string MainSQL { get; private set; }
        public DataTable Market { get; private set; }
        public DataTable Pareto { get; private set; }
        public string ParetoSQL { get; private set; }
        public List<DatabaseQuery> Queries { get; set; }
        public string ResultText { get; private set; }
        /// <summary>
        /// Passed to GetDatabaseQueriesHandler; Process sets it to true before its single retry,
        /// and a second failure of the same kind is then reported as a query that is too big.
        /// </summary>
        public bool RetryQuery { get; set; }
        /// <summary>
        /// Rows left in Main; first taken from the engine result, then recounted after each leading
        /// row is split off and again after working-days filtering.
        /// </summary>
        public int RowCount { get; set; }
        public SummaryResultsCollection SummaryList { get; set; }
        public List<ColumnDescription> ColumnDescriptions { get; private set; }
        public int SortedColumnIndex { get; private set; }
        public DataTable Total { get; set; }
        public string TotalSQL { get; private set; }
        public IQueryFlags QueryFlags { get; }
        /// <summary>
        /// Milliseconds spent in the query engine step, measured with a Stopwatch.
        /// </summary>
        public long QeDuration { get; private set; }
        /// <summary>
        /// Milliseconds spent running the produced SQL; only result requests run SQL, so for other
        /// non-count requests this covers almost nothing.
        /// </summary>
        public long SqlDuration { get; private set; }

        private SortColumnDescriptionService SortColumnDescriptionService { get; }
        private SortColumnIndexService SortColumnIndexService { get; }
        private ColumnExpressionPrecedenceGuard ColumnExpressionPrecedenceGuard { get; }
        private TransFunctionGuard TransFunctionGuard { get; }
        private string ConnectionString { get; }
        private ILogDestination<ExceptionEntry> ExceptionLogDestination { get; }
        private IQueryContext QueryContext { get; }
        private IUserMeasureFormattingProvider UserMeasureFormattingProvider { get; }
        /// <summary>
        /// Kept as text; GetRowLimit parses it when a request gives no row limit of its own.
        /// </summary>
        private string UserOrGlobalTranCount { get; }

        /// <summary>
        /// Fills the runner's properties for one request; it may call itself once after specific
        /// SQL errors, and it logs and throws on any failure inside the main try.
        /// </summary>
        public void Process(IQueryRequest queryRequest)
        {
            // StartActivity returns null when nothing listens to the source, so the
            // null-conditional chain skips all the tags and the later status calls use activity?.
            using (var activity = Tracing.ActivitySource.StartActivity(ActivityKind.Server)?
                .SetTag("query.method", queryRequest.Method)
                .SetTag("query.isSummaryChart", Dorlavex.QueryModels.QueryXmlExtensions.IsSummaryChart(queryRequest.InputQueryXml))
                .SetTag("query.mode", queryRequest.InputQueryXml.View.Mode)
                .SetTag("query.user", queryRequest.User.Username))
            {
                var user = queryRequest.User;
                var queryXml = queryRequest.InputQueryXml;
                var databaseMetadata = queryRequest.DatabaseMetadata;
                var timeout = queryRequest.Timeout;
                var definedPeriodRetriever = QueryContext.CreateDefinedPeriodRetriever(queryRequest.DatabaseMetadata, user);
                // A provider on the request wins; otherwise the standard clock is wrapped for the
                // user, and the resulting userDate is reused by every step below.
                ICurrentDateTimeProvider currentDateTimeProvider = queryRequest.CurrentDateTimeProvider
                    ?? new UserDateTimeProvider(queryRequest.User, StandardDateTimeProvider.INSTANCE);
                var userDate = currentDateTimeProvider.DateTimeNow;

                // Unsupported modes and missing dimensions fall back to an empty description list
                // and leave the query's own SortColumn as it was; other exceptions from this block
                // are not caught here.
                try
                {
                    var definedPeriod = definedPeriodRetriever.Retrieve(queryXml, queryRequest.DatabaseID);
                    var sortColumnIndexQuery = new SortColumnIndexQuery
                    {
                        Query = queryXml,
                        DatabaseMetadata = databaseMetadata,
                        DefinedPeriod = definedPeriod,
                        CurrentDate = userDate
                    };
                    var columnDescriptions = SortColumnDescriptionService.GetColumnDescriptions(sortColumnIndexQuery);
                    var sortColumnIndex = SortColumnIndexService.GetSortColumnIndex(sortColumnIndexQuery, columnDescriptions);
                    ColumnDescriptions = columnDescriptions;
                    // Writes the computed index back into the query XML, which every later step
                    // reads.
                    queryXml.View.SortColumn = sortColumnIndex;
                }
                catch (UnsupportedModeException)
                {
                    ColumnDescriptions = new List<ColumnDescription>();
                }
                catch (DimensionNotFoundException)
                {
                    ColumnDescriptions = new List<ColumnDescription>();
                }

                // Read after the try, so it holds either the computed index or the one the request
                // came with.
                SortedColumnIndex = queryXml.View.SortColumn;

                if (!QueryFlags.IsAnalyticsExpressionParsingDisabled)
                {
                    // Runs the precedence guard over every column of the query before any SQL is
                    // generated, unless the flag turns parsing off.
                    queryXml.Columns.ForEach(ColumnExpressionPrecedenceGuard.SetParenthesisInExpression);
                }

                // Created before any branch so ProcessAdditionalQueries has a collection to add
                // to.
                SummaryList = new SummaryResultsCollection();

                // Turning the average row on makes the split below fill Average, which
                // ProcessQueryResultForSingleColumnCustomModeSummary consumes before turning the
                // flag off again.
                if (IsSingleColumnCustomModeSummaryChart(queryXml))
                {
                    ModifyQueryToFacilitateCustomModeSummary(queryXml);
                }

                try
                {
                    if (!QueryFlags.IsAnalyticsMultipleTransGuardDisabled)
                    {
                        TransFunctionGuard.CheckForMultipleTransMeasuresInQuery(databaseMetadata, queryXml);
                    }

                    // Count-measure queries return early here, so working-days filtering, cleanup
                    // of Query rows and the duration timings do not run for them.
                    if (ShouldRunCountMeasuresQuery(queryXml))
                    {
                        ExecuteCountMeasureQuery(queryRequest, userDate, definedPeriodRetriever, user, QueryFlags);
                        return;
                    }

                    // Company, finance and nesting queries run with the dynamic row limit set to
                    // zero.
                    if (queryXml.IsCompany() || queryXml.IsFinance() || queryXml.IsNesting())
                    {
                        queryXml.View.DynamicRowLimit = 0;
                    }

                    if (queryXml.IsNesting())
                    {
                        EnsureAllCodesAreEnabled(queryXml);
                    }

                    // Finance queries come from the finance Generator; all others come from
                    // GetDatabaseQueriesHandler, which also receives RetryQuery.
                    IEnumerable<DatabaseQuery> databaseQueries = queryXml.IsFinance()
                        ? new Generator(QueryContext, QueryFlags, queryRequest, definedPeriodRetriever, currentDateTimeProvider).Generate()
                        : new GetDatabaseQueriesHandler().Handle(new GetDatabaseQueriesQuery { OriginalQuery = queryXml, RetryQuery = RetryQuery });
                    Queries.AddRange(databaseQueries);

                    // One connection serves the engine step, the SQL runs and the cleanup deletes;
                    // it closes when this block ends, before working-days filtering.
                    using (var sqlConnection = new SqlConnection(ConnectionString))
                    {
                        sqlConnection.Open();

                        var queryEngineStopwatch = Stopwatch.StartNew();
                        var queryEngineExecutor = new QueryEngineExecutor(sqlConnection, TimeSpan.FromSeconds(timeout));
                        // Sets MainSQL, TotalSQL, ParetoSQL, CleanSQL, Formatting and RowCount
                        // from the first query's engine result.
                        ExecuteQueryEngineForRequestedQueries(queryEngineExecutor, queryRequest, userDate);
                        queryEngineStopwatch.Stop();
                        QeDuration = queryEngineStopwatch.ElapsedMilliseconds;

                        var sqlStopwatch = Stopwatch.StartNew();
                        // Only result requests run the generated SQL; debug and other request
                        // types stop after the engine step.
                        if (queryRequest is RetrieveQueryResultQuery)
                        {
                            // An empty MainSQL means the engine gave nothing to run for the first
                            // query, so the request fails instead of returning empty tables.
                            if (string.IsNullOrWhiteSpace(MainSQL))
                            {
                                throw new Exception("QE: Main SQL is empty.");
                            }

                            var querySqlRunner = new QuerySqlRunner(new WrappedSqlConnection(sqlConnection), TimeSpan.FromSeconds(timeout));

                            if (queryRequest.InputQueryXml.IsFinance())
                            {
                                // Finance results are handled by Processor, which receives this
                                // runner itself; the row splitting below applies only to other
                                // queries.
                                Processor.Process(QueryContext, QueryFlags, queryRequest, this, querySqlRunner);
                            }
                            else
                            {
                                // The first query in the list is the main query, and its result is
                                // the table that gets split.
                                var mainQuery = Queries.First();
                                Main = querySqlRunner.Handle(new QuerySqlRunnerQuery { Sql = mainQuery.SQL });
                                // Fills SummaryList from every later query before Main is split.
                                ProcessAdditionalQueries(querySqlRunner);
                                RowCount = Main.Rows.Count;

                                // Leading rows are peeled off Main in a fixed order: market, then
                                // total, then average. For example, a MarketVariance query with an
                                // average row returning M, T, A, r1, r2 ends with Market=M,
                                // Total=T, Average=A, Main=r1, r2 and RowCount 2. Clone copies
                                // only the schema, so each of these tables holds at most one row.
                                if (queryXml.View.Mode.EqualsOneOf(new[] { "Market", "MarketVariance" }))
                                {
                                    Market = Main.Clone();
                                    if (Main.Rows.Count >= 1)
                                    {
                                        Market.ImportRow(Main.Rows[0]);
                                        Main.Rows.RemoveAt(0);
                                        RowCount = Main.Rows.Count;
                                    }
                                }

                                // Company, transaction, quanta and search queries take no total
                                // row, so Total is not set for them here.
                                if (!queryXml.IsCompany() && !queryXml.IsTransaction() && !queryXml.IsQuanta() && queryXml.View.Mode != "Search")
                                {
                                    Total = Main.Clone();
                                    if (Main.Rows.Count >= 1)
                                    {
                                        Total.ImportRow(Main.Rows[0]);
                                        Main.Rows.RemoveAt(0);
                                        RowCount = Main.Rows.Count;
                                    }
                                }

                                // Average is split off only when the view asks for an average row,
                                // and never for company queries, search mode or transaction mode.
                                if (!queryXml.IsCompany() && queryXml.View.Mode != "Search" && queryXml.View.Mode != "Transaction" && queryXml.View.AverageRow)
                                {
                                    Average = Main.Clone();
                                    if (Main.Rows.Count >= 1)
                                    {
                                        Average.ImportRow(Main.Rows[0]);
                                        Main.Rows.RemoveAt(0);
                                        RowCount = Main.Rows.Count;
                                    }
                                }

                                // Rechecked on the same query, so it matches the earlier
                                // average-row change.
                                if (IsSingleColumnCustomModeSummaryChart(queryXml))
                                {
                                    ProcessQueryResultForSingleColumnCustomModeSummary(queryXml);
                                }

                                if (!string.IsNullOrWhiteSpace(ParetoSQL))
                                {
                                    // Pareto runs as its own statement after the split, and only
                                    // when the engine produced Pareto SQL.
                                    Pareto = querySqlRunner.Handle(new QuerySqlRunnerQuery { Sql = ParetoSQL });
                                }

                                if (!string.IsNullOrWhiteSpace(CleanSQL))
                                {
                                    // CleanSQL runs last among the result statements, as a
                                    // non-query with no parameters.
                                    using (var cleanCommand = new SqlCommand(CleanSQL, sqlConnection))
                                    {
                                        cleanCommand.ExecuteNonQuery();
                                    }
                                }
                            }
                        }
                        sqlStopwatch.Stop();
                        SqlDuration = sqlStopwatch.ElapsedMilliseconds;

                        // Debug requests keep their Query rows; every other request deletes them
                        // once results are read.
                        if (!queryRequest.IsDebug)
                        {
                            CleanUpExecutedQueries(Queries, sqlConnection);
                        }
                    }

                    // Runs after the connection has closed, on the tables already in memory.
                    FilterResultByWorkingDaysIfApplicable(queryXml, queryRequest, userDate, definedPeriodRetriever);
                }
                catch (SqlException sqlException)
                {
                    Exception exception;
                    // SQL errors become messages for the caller; the timeout case quotes the
                    // request's timeout in seconds.
                    if (sqlException.Number == Shared.Sql.SqlExceptionDetails.TimeoutErrorNumber)
                    {
                        exception = new Exception($"The query has exceeded {timeout} seconds and has timed out.", sqlException);
                    }
                    else if (sqlException.Number == 8618 || sqlException.Number == 8623)
                    {
                        if (RetryQuery)
                        {
                            exception = new Exception("The query is too big. Please reduce the number of periods displayed.", sqlException);
                        }
                        else
                        {
                            Queries.Clear();
                            RetryQuery = true;
                            Process(queryRequest);
                            return;
                        }
                    }
                    else
                    {
                        exception = new Exception("An error has occurred when querying the data.", sqlException);
                    }

                    // The log entry stores the original SqlException while callers receive the
                    // wrapped one. Throwing from this catch does not enter the catch below,
                    // because sibling catch clauses never handle each other's exceptions.
                    ExceptionLogDestination.Save(new ExceptionEntry(sqlException, queryXml, StandardDateTimeProvider.INSTANCE));
                    Logger.Error(exception, "The following query timed out. {query}", queryRequest.InputQueryXml.ToJsonString(false));
                    activity?.SetStatus(ActivityStatusCode.Error);
                    activity?.RecordException(exception);
                    throw exception;
                }
                catch (Exception exception)
                {
                    ExceptionLogDestination.Save(new ExceptionEntry(exception, queryXml, StandardDateTimeProvider.INSTANCE));
                    Logger.Error(exception, "Query failed: {query}", queryXml);
                    activity?.SetStatus(ActivityStatusCode.Error);
                    activity?.RecordException(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Picks a filter from the query, the new-gen charts flag and Main, and hands it every
        /// result table along with the formatting and column descriptions.
        /// </summary>
        private void FilterResultByWorkingDaysIfApplicable(QueryXml queryXml, IQueryRequest queryRequest, DateTime userDate, IDefinedPeriodRetriever definedPeriodRetriever)
        {
            WorkingDaysFilterFactory
                .Create(queryXml, QueryFlags.IsNewGenChartsEnabled, Main)
                .Apply(new WorkingDaysFilterCommand
                {
                    QueryXml = queryRequest.InputQueryXml,
                    QueryContext = QueryContext,
                    GetPeriodStartAndEnd = () => new DetermineCurrentPeriodStartAndEnd().Handle(new DeterminePeriodStartAndEndQuery
                    {
                        QueryPeriod = definedPeriodRetriever.Retrieve(queryXml, queryRequest.DatabaseID),
                        CurrentDate = userDate,
                        DatabasePeriodTypes = queryRequest.DatabaseMetadata.PeriodTypes
                    }),
                    Main = Main,
                    Total = Total,
                    Average = Average,
                    Pareto = Pareto,
                    Formatting = Formatting,
                    ColumnDescriptions = ColumnDescriptions
                });

            // Recounted so RowCount matches whatever rows remain in Main after filtering.
            if (Main != null)
            {
                RowCount = Main.Rows.Count;
            }
        }

        /// <summary>
        /// Deletes one Query row per engine-run query, one parameterised command each;
        /// NonQueryEngineQuery entries never went through the engine and are skipped. The
        /// connection must already be open, which Process ensures by calling this inside its using
        /// block.
        /// </summary>
        private static void CleanUpExecutedQueries(List<DatabaseQuery> queries, SqlConnection sqlConnection)
        {
            var executedQueryIds = queries
                .Where(x => !(x is NonQueryEngineQuery))
                .Select(x => x.ID);

            foreach (var queryId in executedQueryIds)
            {
                using (var command = new SqlCommand("delete from Query where ID = @ID", sqlConnection))
                {
                    command.Parameters.Add(new SqlParameter("@ID", queryId));
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Every property list with no property flagged Code gets one named Code appended; lists
        /// that already have such a property are left as they are.
        /// </summary>
        private static void EnsureAllCodesAreEnabled(QueryXml query)
        {
            foreach (var propertyList in query.View.PropertyLists)
            {
                if (!propertyList.Properties.Any(x => x.Code))
                {
                    propertyList.Properties.Add(new QueryXml.Property { Code = true, Name = "Code" });
                }
            }
        }

        /// <summary>
        /// True only for a summary chart in Custom mode with exactly one column, outside company
        /// queries; Process checks it before query generation and again after the split.
        /// </summary>
        private static bool IsSingleColumnCustomModeSummaryChart(QueryXml query)
        {
            return query.View.Kind == "Chart"
                && query.View.Summary
                && !query.IsCompany()
                && query.View.Mode == "Custom"
                && query.Columns.Count == 1;
        }

        /// <summary>
        /// Forces an average row so the split hands the summariser an Average table.
        /// </summary>
        private static void ModifyQueryToFacilitateCustomModeSummary(QueryXml query)
        {
            query.View.AverageRow = true;
        }

        /// <summary>
        /// Undoes ModifyQueryToFacilitateCustomModeSummary once the summary has been built.
        /// </summary>
        private static void ResetQueryPostCustomModeSummarisation(QueryXml query)
        {
            query.View.AverageRow = false;
        }

        /// <summary>
        /// The first query gets the full engine run and feeds the runner's SQL, result text, custom
        /// XML and row count; every later one only gets its main SQL and formatting stored on the
        /// query object. NonQueryEngineQuery entries are skipped entirely.
        /// </summary>
        private void ExecuteQueryEngineForRequestedQueries(QueryEngineExecutor queryEngineExecutor, IQueryRequest queryRequest, DateTime userDate)
        {
            foreach (var query in Queries)
            {
                if (query is NonQueryEngineQuery)
                {
                    continue;
                }

                var request = new QueryEngineExecutionRequest
                {
                    RequestID = query.ID,
                    DatabaseID = queryRequest.DatabaseID,
                    Username = queryRequest.User.Username,
                    Method = queryRequest.Method,
                    Query = query.QueryXml,
                    UserDate = userDate,
                    RowLimit = GetRowLimit(queryRequest),
                    Level = query.Level
                };

                // An identity check against the first element, so a distinct query object that
                // compares equal is still treated as a later query.
                if (!ReferenceEquals(query, Queries.First()))
                {
                    var mainSqlAndFormatting = queryEngineExecutor.ExecuteForMainSQLAndFormattingOnly(request);
                    query.SQL = mainSqlAndFormatting.MainSQL;
                    query.Formatting = mainSqlAndFormatting.Formatting;
                }
                else
                {
                    var result = queryEngineExecutor.Execute(request);
                    ResultText = result.ResultText;
                    CustomXML = result.CustomXML;
                    MainSQL = result.MainSQL;
                    TotalSQL = result.TotalSQL;
                    ParetoSQL = result.ParetoSQL;
                    CleanSQL = result.CleanSQL;
                    Formatting = result.Formatting;
                    RowCount = result.RowCount;
                    query.SQL = result.MainSQL;
                    query.Formatting = result.Formatting;
                }
            }
        }

        /// <summary>
        /// A non-zero request limit is used as is; zero falls back to the transaction count text,
        /// or 10000 when that text is missing or not an integer. For example, limit 0 with text 500
        /// gives 500, and with text abc gives 10000.
        /// </summary>
        private int GetRowLimit(IQueryRequest queryRequest)
        {
            var rowLimit = queryRequest.ResultsRowLimit;
            if (rowLimit == 0)
            {
                rowLimit = int.TryParse(UserOrGlobalTranCount, out var tranCount) ? tranCount : 10000;
            }
            return rowLimit;
        }

        /// <summary>
        /// Handles count-measure queries without the query engine. Custom XML requests only get the
        /// customised query XML back, debug requests stop once the SQL text is built and recorded,
        /// and all others run the SQL and take the tables and formatting from the result.
        /// </summary>
        private void ExecuteCountMeasureQuery(IQueryRequest queryRequest, DateTime userDate, IDefinedPeriodRetriever definedPeriodRetriever, IQueryUser runAsUser, IQueryFlags queryFlags)
        {
            var queryXml = queryRequest.InputQueryXml;

            if (queryRequest is GetCustomXmlQuery)
            {
                CustomXML = new TotalModeQueryCustomiser().Handle(new TotalModeQueryCustomiserQuery
                {
                    CurrentDate = userDate,
                    DatabaseMetadata = queryRequest.DatabaseMetadata,
                    DefinedPeriod = definedPeriodRetriever.Retrieve(queryXml, queryRequest.DatabaseID),
                    MeasureFormattingProvider = new MeasureFormattingProvider(queryRequest.DatabaseID, runAsUser.ID, UserMeasureFormattingProvider, new MetadataLookupHelper(queryRequest.DatabaseMetadata)),
                    QueryXml = queryXml
                }).QueryXml;
                return;
            }

            // The restriction lookup is wrapped in a delegate and invoked once, when the query is
            // generated.
            Func<NormalizedRestriction> getRestriction = () => QueryContext.GetRestrictionForDatabase(queryRequest.DatabaseID, runAsUser);

            using (var sqlConnection = new SqlConnection(ConnectionString))
            {
                var wrappedConnection = new WrappedSqlConnection(sqlConnection);
                var querySqlRunner = new QuerySqlRunner(wrappedConnection, TimeSpan.FromSeconds(queryRequest.Timeout));

                // Empty tables and formatting are set first, so a debug request that returns early
                // still leaves non-null results.
                Main = new DataTable();
                Total = new DataTable();
                Formatting = new List<string>();

                var measureFormattingProvider = new MeasureFormattingProvider(queryRequest.DatabaseID, runAsUser.ID, UserMeasureFormattingProvider, new MetadataLookupHelper(queryRequest.DatabaseMetadata));
                var queryBuilderResult = new CountMeasureQueryConstructor(wrappedConnection).GenerateQuery(
                    queryXml,
                    queryRequest.DatabaseMetadata,
                    definedPeriodRetriever.Retrieve(queryXml, queryRequest.DatabaseID),
                    userDate,
                    getRestriction(),
                    measureFormattingProvider,
                    queryFlags);

                MainSQL = ConvertQueryFragmentToString.ForQueryFragment(queryBuilderResult.MainSql);
                TotalSQL = ConvertQueryFragmentToString.ForQueryFragment(queryBuilderResult.TotalSql);

                // Recorded with a fresh Guid and level 1 so the generated SQL appears in Queries
                // for the caller.
                Queries.Add(new DatabaseQuery
                {
                    ID = Guid.NewGuid(),
                    QueryXml = queryXml,
                    Level = 1,
                    SQL = MainSQL
                });

                if (queryRequest is RetrieveDebugResultQuery)
                {
                    return;
                }

                var countMeasureResult = new CountMeasuresQueryRunner(querySqlRunner).Handle(new CountMeasuresQueryRunnerCommand
                {
                    Query = queryXml,
                    QueryBuilderResult = queryBuilderResult
                });

                Main = countMeasureResult.MainDataTable;
                Total = countMeasureResult.TotalDataTable;
                Formatting = countMeasureResult.Formatting;
            }
        }

        /// <summary>
        /// Each query after the first adds one summary entry: empty SQL gives an empty table, the
        /// first result row is dropped, and a missing level counts as 1.
        /// </summary>
        private void ProcessAdditionalQueries(QuerySqlRunner querySqlRunner)
        {
            foreach (var query in Queries.Skip(1))
            {
                var result = string.IsNullOrEmpty(query.SQL)
                    ? new DataTable()
                    : querySqlRunner.Handle(new QuerySqlRunnerQuery { Sql = query.SQL });

                if (result.Rows.Count > 0)
                {
                    result.Rows.RemoveAt(0);
                }

                SummaryList.AddSummaryResult(result, query.Level.GetValueOrDefault(1), query.Formatting, null);
            }
        }

        /// <summary>
        /// Replaces the split result with the summariser's table: Total becomes that table, Main an
        /// empty table with the same columns, and Average is emptied of rows and columns. The
        /// query's average-row flag is then turned off again.
        /// </summary>
        private void ProcessQueryResultForSingleColumnCustomModeSummary(QueryXml query)
        {
            using (Tracing.ActivitySource.StartActivity(ActivityKind.Server))
            {
                var summariser = new SingleColumnCustomModeResultChartSummariser(Formatting, RowCount, Main, Total, Average, query);
                var summarisationResult = summariser.Summarise();

                Total = summarisationResult.Result;
                Formatting = summarisationResult.Formatting;
                // Copy followed by Clear keeps Total's schema in Main but none of its rows.
                Main = Total.Copy();
                Main.Clear();
                Average.Columns.Clear();
                Average.Clear();

                ResetQueryPostCustomModeSummarisation(query);
            }
        }

        private bool ShouldRunCountMeasuresQuery(QueryXml query)
        {
            return CanRunCountMeasuresQuery.CanRun(query);
        }

        /// <summary>
        /// Releases only the result tables and the summary list; connections are opened and closed
        /// inside the methods that use them.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (alreadyDisposed)
            {
                return;
            }

            if (disposing)
            {
                Main = null;
                Total = null;
                Pareto = null;
                SummaryList = null;
            }

            alreadyDisposed = true;
        }

        private static ILogger Logger { get; } = LogManager.GetCurrentClassLogger();
    }

    /// <summary>
    /// Holds static SQL text helpers; its only method wraps each denominator in nullif.
    /// </summary>
    public class SQLUtilities
    {
        /// <summary>
        /// Escape all divide by zero queries in the Master View set. It will wrap the entire denominator
        /// expression in a nullif so that a zero denominator yields null instead of an error.
        /// 
        /// For example:
        /// (100.0 - SUM(_c0))/ nullif((_c0), 0)
        /// 
        /// will be changed to
        /// 
        /// (100.0 - SUM(_c0))/(nullif( nullif((_c0), 0),0))
        /// 
        /// </summary>
        /// <param name="sqlQuery">Query to escape</param>
        /// <param name="operatorToEscape">Operator to escape</param>
        /// <returns>escaped query</returns>
        public static string EscapeDivideByZero(string sqlQuery, char operatorToEscape = '/')
        {
            // Null, empty or whitespace input comes back unchanged.
            if (string.IsNullOrWhiteSpace(sqlQuery))
                return sqlQuery;

            // The scan starts at the last character and moves left, so every insertion lands at or
            // after the current index and the text still to be scanned keeps its positions.
            int queryIdentifierIndex = sqlQuery.Length - 1;

            var queryBuilder = new StringBuilder(sqlQuery);

            while (queryIdentifierIndex >= 0)
            {
                //index of the divide operator in the denominator;
                if (queryBuilder[queryIdentifierIndex] == operatorToEscape)
                {
                    //right bracket counter
                    var rightBracketCounter = 0;
                    // The depth goes below zero at the ')' that closes the group holding the
                    // operator. That position, or a '*', '/', '+', ',' or (after the first term)
                    // '-' at the operator's own depth, is where the denominator ends.
                    var denominatorEndIndex = queryIdentifierIndex + 1;

                    //search for the end of the expression/denominator
                    for (; denominatorEndIndex <= queryBuilder.Length - 1; denominatorEndIndex++)
                    {
                        // A '-' right after the operator, as in a/-b, leaves the trimmed text
                        // between them empty, so it stays part of the denominator.
                        if (queryBuilder[denominatorEndIndex] == '(')
                        {
                            rightBracketCounter++;
                        }
                        else if (queryBuilder[denominatorEndIndex] == ')')
                        {
                            rightBracketCounter--;
                        }

                        //if the all the opening brackets are closed that means we have reached the end of the denominator 
                        if (rightBracketCounter < 0
                            || (rightBracketCounter == 0
                                && (queryBuilder[denominatorEndIndex] == '*' || queryBuilder[denominatorEndIndex] == '/' || queryBuilder[denominatorEndIndex] == '+' || queryBuilder[denominatorEndIndex] == ','
                                    || (queryBuilder[denominatorEndIndex] == '-' && queryBuilder.ToString(queryIdentifierIndex + 1, denominatorEndIndex - queryIdentifierIndex - 1).Trim().Length > 0))))
                        {
                            break;
                        }
                    }

                    //close the nullif with ',0))' so that a zero denominator becomes null
                    if (denominatorEndIndex <= queryBuilder.Length - 1)
                    {
                        queryBuilder.Insert(denominatorEndIndex, ",0))");
                    }
                    else
                    {
                        // Reached when no terminator is found, as in a/b: the '/' is at index 1
                        // and the scan runs past b, so ',0))' is appended and '(nullif(' then goes
                        // in after the operator, giving a/(nullif(b,0)).
                        queryBuilder.Append(",0))");
                    }

                    //escape the entire denominator
                    queryBuilder.Insert(queryIdentifierIndex + 1, "(nullif(");


                }

                // Steps left past the operator just handled; the newly inserted text lies to its
                // right and is never scanned.
                queryIdentifierIndex -= 1;
            }

            return queryBuilder.ToString();
        }
    }
}
