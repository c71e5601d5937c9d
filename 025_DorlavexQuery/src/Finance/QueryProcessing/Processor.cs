/*
 * Runs a finance statement query from SQL execution through to the runner's final table. Process
 * sends a trial balance to TrialBalanceLegacy when IsFSTrialBalance2 is off. Otherwise it runs
 * every query's SQL and splits the results into level, additional and expression data. It then
 * applies the statement-specific currency, processing and merge steps, passes everything to
 * StatementProcessor and writes the output back onto the QueryRunner. Tables and lists are changed
 * in place, so each step depends on the ones before it having already run.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Dorlavex.Identity;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.InternalResult;
using Dorlavex.Query.QueryProcessing;
using Dorlavex.Query.QueryProcessing.Finance;

using Shared.CQS;

namespace Dorlavex.Query.Finance.QueryProcessing
{
    /// <summary>
    /// Pairs a query with its executed table; Result is null when the query had no SQL to run.
    /// </summary>
    public record QueryAndResult(DatabaseQuery Query, DataTable Result);
    /// <summary>
    /// A query classified by IsLevelQuery, carried with its table through multi-currency and
    /// merging.
    /// </summary>
    public record LevelQueryResult(DatabaseQuery Query, DataTable Result);
    /// <summary>
    /// Typed to AdditionalQuery so the statement-specific processors can read additional-query
    /// members without casting.
    /// </summary>
    public record AdditionalQueryResult(AdditionalQuery Query, DataTable Result);

    internal static class Processor
    {
        /// <summary>
        /// Results reach the caller only through the runner, which UpdateRunner fills at the end.
        /// </summary>
        internal static void Process(IQueryContext context, IQueryFlags flags, IQueryRequest request, QueryRunner runner, IQueryHandler<QuerySqlRunnerQuery, DataTable> sqlRunner)
        {
            // The legacy path handles the whole request, so none of the steps below run for it.
            if (request.InputQueryXml.IsTrialBalance() && !flags.IsFSTrialBalance2)
            {
                TrialBalanceLegacy.ProcessTrialBalance(request, sqlRunner, runner);
                return;
            }

            //I don't like this but this is the way that the old code expects standard queries to work so make them work this way
            List<QueryAndResult> queryResults = GetQueryResults(sqlRunner, runner.Queries);

            (IList<LevelQueryResult> levels, IList<AdditionalQueryResult> additional, IList<ExpressionCalculationData> expressionData) = ProcessQueries(request, sqlRunner, queryResults);

            // Merging changes the level and additional tables in place before StatementProcessor
            // reads them.
            MergeQueries(request, levels, additional);

            (DataTable? mainTable, SummaryResultsCollection? summaryList) = Statement.StatementProcessor.Process(context, flags, request, levels, additional, expressionData);

            // The first level query supplies formatting and column metadata; First throws
            // InvalidOperationException if no level query exists.
            UpdateRunner(runner, levels.First().Query, mainTable, summaryList);
        }

        /// <summary>
        /// Keeps the input order and returns one entry per query.
        /// </summary>
        public static List<QueryAndResult> GetQueryResults(IQueryHandler<QuerySqlRunnerQuery, DataTable> sqlRunner, IEnumerable<DatabaseQuery> queries)
        {
            // ToList forces every SQL to run once here instead of on each later enumeration;
            // queries with null or empty SQL get a null table and no database call.
            return queries
                .Select(query => new QueryAndResult(query, string.IsNullOrEmpty(query.SQL) ? null! : sqlRunner.Handle(new QuerySqlRunnerQuery() { Sql = query.SQL })))
                .ToList();
        }

        private static (IList<LevelQueryResult> levels, IList<AdditionalQueryResult> additional, IList<ExpressionCalculationData> expressionData) ProcessQueries(IQueryRequest request, IQueryHandler<QuerySqlRunnerQuery, DataTable> sqlRunner, IList<QueryAndResult> queryResults)
        {
            // Levels are built first because cash-flow additional processing and expression data
            // both read them.
            IList<LevelQueryResult> levels = GetLevelQueries(request, sqlRunner, queryResults);

            IList<AdditionalQueryResult> additional = GetAdditionalQueries(request, sqlRunner, levels, queryResults);

            // Account-entity expressions compute against this first level table, not their own
            // query result.
            IList<ExpressionCalculationData> expressionData = GetExpressionData(request, sqlRunner, levels.First().Result, queryResults);

            return (levels, additional, expressionData);
        }

        private static IList<LevelQueryResult> GetLevelQueries(IQueryRequest request, IQueryHandler<QuerySqlRunnerQuery, DataTable> sqlRunner, IEnumerable<QueryAndResult> queryResults)
        {
            // SelectMany with a one-element or empty array acts as an order-preserving filter to
            // level queries.
            List<LevelQueryResult> levels = queryResults.SelectMany(queryResult =>
            {
                return IsLevelQuery(queryResult.Query) ? new[] { new LevelQueryResult(queryResult.Query, queryResult.Result) } : Enumerable.Empty<LevelQueryResult>();
            }).ToList();

            foreach ((DatabaseQuery query, DataTable table) in levels)
            {
                // Strips the first row of each level table before any multi-currency work sees it.
                ParseQueryEngineDataTable(table);
            }

            // The returned sequence replaces the list, so later steps see whatever tables
            // multi-currency produced.
            if (request.InputQueryXml.IsBalanceSheet() || request.InputQueryXml.IsTrialBalance())
            {
                levels = MultiCurrency.Process(request, sqlRunner, levels).ToList();
            }

            //do this after MC
            foreach ((DatabaseQuery query, DataTable table) in levels)
            {
                // Forecast merging runs on the post-currency tables, including any that
                // multi-currency added.
                var (xml, datatable) = (query.QueryXml, table);

                FinanceUtilities.MergeForecastColumns(xml, datatable);
            }

            return levels;
        }

        private static IList<AdditionalQueryResult> GetAdditionalQueries(IQueryRequest request, IQueryHandler<QuerySqlRunnerQuery, DataTable> sqlRunner, IEnumerable<LevelQueryResult> levels, IEnumerable<QueryAndResult> queryResults)
        {
            List<AdditionalQueryResult> additional = queryResults.SelectMany(queryResult =>
            {
                // Only AdditionalQuery instances pass; everything else is dropped.
                return queryResult.Query is AdditionalQuery query
                       ? new[] { new AdditionalQueryResult(query, queryResult.Result) }
                       : Enumerable.Empty<AdditionalQueryResult>();
            }).ToList();

            foreach ((AdditionalQuery _, DataTable table) in additional)
            {
                ParseQueryEngineDataTable(table);
            }

            // The three statement checks are independent; if more than one matched, the processors
            // would chain in this order, each feeding the next.
            if (request.InputQueryXml.IsBalanceSheet())
            {
                additional = BalanceSheet.ProcessAdditionalQueries(request, sqlRunner, additional).ToList();
            }

            if (request.InputQueryXml.IsCashFlow())
            {
                additional = CashFlow.ProcessAdditionalQueries(request, sqlRunner, levels, additional).ToList();
            }

            if (request.InputQueryXml.IsTrialBalance())
            {
                additional = TrialBalance.ProcessAdditionalQueries(request, sqlRunner, additional).ToList();
            }

            return additional;
        }

        private static IList<ExpressionCalculationData> GetExpressionData(IQueryRequest request, IQueryHandler<QuerySqlRunnerQuery, DataTable> sqlRunner, DataTable main, IEnumerable<QueryAndResult> queryResults)
        {
            var databaseID = request.DatabaseID;

            // Maps each expression query to zero or one calculation record; level and additional
            // queries fall to the default case.
            return queryResults.SelectMany<QueryAndResult, ExpressionCalculationData>(queryResult =>
            {
                var (query, dataTable) = queryResult;

                switch (query)
                {
                    // The account entity's own table is neither parsed nor used; only its account
                    // code and the request's dimensions are carried.
                    case AccEntityQuery accEntity:
                        {
                            return new ExpressionCalculationData[]
                            {
                                new AccountEntityData()
                                {
                                    ResultDataTable = main,
                                    Levels = QueryXmlUtils.GetDimensions(request.InputQueryXml),
                                    AccountCode = accEntity.AccountCode,
                                    FunctionName = "acc",
                                    DatabaseID = request.DatabaseID
                                }
                            };
                        }
                    case BalEntityQuery balEntity:
                        {
                            // The first row is removed before currency conversion, matching how
                            // level tables are prepared.
                            ParseQueryEngineDataTable(dataTable);

                            DataTable currencyDataTable = MultiCurrency.ProcessBalEntity(request, sqlRunner, balEntity, dataTable);

                            return new ExpressionCalculationData[]
                            {
                                new BalanceSheetEntityData
                                {
                                    ResultDataTable = currencyDataTable,
                                    FunctionName = "bal",
                                    StatementName = balEntity.StatementName,
                                    EntityType = balEntity.EntityType,
                                    DatabaseID = databaseID
                                }
                            };
                        }
                    // The stream table is passed on as returned, without first-row removal.
                    case StatisticalStreamQuery statisticalStreamQuery:
                        {
                            return new ExpressionCalculationData[]
                            {
                                new StatisticalStreamData()
                                {
                                    ResultDataTable = dataTable,
                                    Levels = statisticalStreamQuery.Levels,
                                    StatementDimension = statisticalStreamQuery.StatementDimension,
                                    DatabaseID = databaseID
                                }
                            };
                        }
                    // QueryEngineBudgetMappingQuery counts as an expression query in
                    // IsExpressionQuery but produces no data here, so it is neither a level result
                    // nor an expression result.
                    default:
                        return Enumerable.Empty<ExpressionCalculationData>();
                }
            }).ToList();
        }

        /// <summary>
        /// Uses the same statement checks as GetAdditionalQueries, so each merge pairs with the
        /// processing it expects.
        /// </summary>
        private static void MergeQueries(IQueryRequest request, IList<LevelQueryResult> levels, IList<AdditionalQueryResult> additional)
        {
            if (request.InputQueryXml.IsBalanceSheet())
            {
                BalanceSheet.MergeQueries(levels, additional);
            }

            if (request.InputQueryXml.IsCashFlow())
            {
                CashFlow.MergeQueries(levels, additional);
            }

            if (request.InputQueryXml.IsTrialBalance())
            {
                TrialBalance.MergeQueries(request, levels, additional);
            }
        }

        /// <summary>
        /// Process omits total, so this call sets runner.Total to null.
        /// </summary>
        public static void UpdateRunner(QueryRunner runner, DatabaseQuery mainQuery, DataTable main, SummaryResultsCollection? summaryList = null, DataTable? total = null)
        {
            // Metadata is added before the assignment, so the runner receives the
            // already-annotated table.
            AddMetadata(mainQuery, main);

            runner.Main = main;
            runner.Formatting = mainQuery.Formatting;
            // RowCount is a snapshot; later row changes to Main do not update it.
            runner.RowCount = main.Rows.Count;
            runner.SummaryList = summaryList;
            runner.Total = total;
        }

        private static bool IsExpressionQuery(DatabaseQuery query)
        {
            // These four types are kept out of the level set even when they carry SQL.
            return query is AccEntityQuery or BalEntityQuery or QueryEngineBudgetMappingQuery or StatisticalStreamQuery;
        }

        public static bool IsLevelQuery(DatabaseQuery query)
        {
            // Anything that is neither additional nor an expression type is treated as a level
            // query.
            return query is not AdditionalQuery && !IsExpressionQuery(query);
        }

        private static void AddMetadata(DatabaseQuery query, DataTable dataTable)
        {
            // The grouping, moment-name, merged and forecast steps all read the same query XML and
            // write onto one table.
            var queryXml = query.QueryXml;
            FinanceUtilities.AddColumnGroupings(queryXml, dataTable);
            FinanceUtilities.AddColumnMomentNames(queryXml, dataTable);
            FinanceUtilities.AddMergedColumns(queryXml, dataTable);
            FinanceUtilities.FlagForecastColumns(queryXml, dataTable);
        }

        /// <summary>
        /// Drops the first row unconditionally, so a table passed twice loses two rows; each table
        /// must go through here exactly once.
        /// </summary>
        public static void ParseQueryEngineDataTable(DataTable dataTable)
        {
            dataTable.Rows.RemoveAt(0);
        }
    }
}
