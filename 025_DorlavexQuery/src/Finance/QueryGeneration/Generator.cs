/*
 * Turns the request's finance query into the set of database queries that run it. Generate first
 * normalises the input query against the database's budget mappings and, for finance custom
 * queries, sets its columns. It then either returns the legacy trial balance queries, or builds
 * one query per dimension level through the mode's generator, adds mode-specific additional
 * queries, and ends with queries for calculation keywords found in the statement's expressions.
 * Each sub-query comes from a FinanceQueryGeneratorBase run over a query XML via IQueryGenerator.
 * GenerateTransactionsQueryXml does the same preparation but returns one generated query for the
 * whole input.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dorlavex.FS.Models;
using Dorlavex.Query.InternalResult;
using Dorlavex.Query.Extensions;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.QueryProcessing.Finance;
using Dorlavex.Query.QueryProcessing.Finance.Handlers;
using Dorlavex.QueryModels;
using Shared.DateTimeProvider;
using Shared.Sql.Connection;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    /// <summary>
    /// Helpers all read Request.InputQueryXml, so Generate and GenerateTransactionsQueryXml run the
    /// normalisation and column steps before any generator sees it.
    /// </summary>
    internal class Generator
    {
        private IQueryRequest Request { get; }
        private IDefinedPeriodRetriever DefinedPeriodRetriever { get; }
        private ICurrentDateTimeProvider CurrentDateTimeProvider { get; }
        private Dorlavex.SharedModels.NormalizedRestriction Restrictions { get; }
        /// <summary>
        /// A factory rather than a connection: each call can hand out a fresh wrapped connection,
        /// and nothing here opens or keeps one.
        /// </summary>
        private Func<IWrappedDBConnection> DbConnectionRetriever { get; }
        private IQueryContext Context { get; }
        private IQueryGenerator QueryGenerator { get; }
        private IQueryFlags Flags { get; }

        /// <summary>
        /// Chains to the full constructor with nulls for the last three dependencies, then replaces
        /// them with the restrictions for the request's database and user, a factory making a new
        /// SqlConnection on the master connection string per call, and a default QueryGenerator.
        /// </summary>
        public Generator(
            IQueryContext context,
            IQueryFlags flags,
            IQueryRequest request,
            IDefinedPeriodRetriever definedPeriodRetriever,
            ICurrentDateTimeProvider currentDateTimeProvider)
            : this(context, flags, request, definedPeriodRetriever, currentDateTimeProvider, null, null, null)
        {
            Restrictions = context.GetRestrictionForDatabase(request.DatabaseID, request.User);
            DbConnectionRetriever = () => new WrappedSqlConnection(new SqlConnection(context.MasterConnectionString));
            QueryGenerator = new QueryGenerator();
        }

        /// <summary>
        /// Stores every dependency as given, so callers can supply their own restrictions,
        /// connection factory and query generator; no argument is checked for null.
        /// </summary>
        public Generator(
            IQueryContext context,
            IQueryFlags flags,
            IQueryRequest request,
            IDefinedPeriodRetriever definedPeriodRetriever,
            ICurrentDateTimeProvider currentDateTimeProvider,
            Dorlavex.SharedModels.NormalizedRestriction restrictions,
            Func<IWrappedDBConnection> dbConnectionRetriever,
            IQueryGenerator queryGenerator)
        {
            Context = context;
            Flags = flags;
            Request = request;
            DefinedPeriodRetriever = definedPeriodRetriever;
            CurrentDateTimeProvider = currentDateTimeProvider;
            Restrictions = restrictions;
            DbConnectionRetriever = dbConnectionRetriever;
            QueryGenerator = queryGenerator;
        }

        public IEnumerable<DatabaseQuery> Generate()
        {

            // Normalisation comes first, using the financial statements licence and this
            // database's budget mappings, so that column setting and the mode dispatch below work
            // on the normalised query.
            QueryXmlUtils.NormaliseQueryXml(Context.LicensedModules.FinancialStatements, Request.BudgetMappingsService.GetBudgetMappingsByDatabaseID.Handle(new Dorlavex.FS.Handlers.GetBudgetMappingsByDatabaseID.GetBudgetMappingsByDatabaseIDQuery { DatabaseID = Request.DatabaseID }), Request.InputQueryXml );

            if (Request.InputQueryXml.IsFinanceCustom())
            {
                SetQueryColumns(Request, DefinedPeriodRetriever, CurrentDateTimeProvider);
            }

            // With the newer trial balance flag off, trial balances return here and get no level
            // splitting, additional queries or keyword queries.
            if (Request.InputQueryXml.IsTrialBalance() && !Flags.IsFSTrialBalance2) { return CreateTrialBalanceLegacyQueries(); }

            // Materialised so the level queries are generated once; because CreateLevels reverses
            // its order, the first element is the deepest level.
            var queries = CreateLevelQueries().ToArray();
            // For trial balances this is a deferred Select, generated only by the final ToArray.
            var additionalQueries = CreateAdditionalQueries();
            // Keyword queries reuse the deepest query's columns, keeping the first column per
            // header, e.g. headers [Actual, Budget, Actual] give two columns. First throws if the
            // input has no dimensions, since no level queries exist then.
            var columns = queries.First().QueryXml.Columns.GroupBy(c => c.Header, (_, cs) => cs.First()).ToList();
            var calculationKeywordQueries = CreateCalculationKeywordQueries(columns);

            // Result order: level queries, then additional queries, then keyword queries.
            return queries.Concat(additionalQueries).Concat(calculationKeywordQueries).ToArray();
        }

        public QueryXml GenerateTransactionsQueryXml()
        {
            QueryXmlUtils.NormaliseQueryXml(Context.LicensedModules.FinancialStatements, Request.BudgetMappingsService.GetBudgetMappingsByDatabaseID.Handle(new Dorlavex.FS.Handlers.GetBudgetMappingsByDatabaseID.GetBudgetMappingsByDatabaseIDQuery { DatabaseID = Request.DatabaseID }), Request.InputQueryXml );

            if (Request.InputQueryXml.IsFinanceCustom())
            {
                SetQueryColumns(Request, DefinedPeriodRetriever, CurrentDateTimeProvider);
            }

            // No level splitting here: the whole input goes through the mode generator once, and
            // an unknown mode throws.
            var queryGenerator = GetModeQueryGenerator(Request.InputQueryXml.View.Mode);
            return queryGenerator.GenerateFrom(Request.InputQueryXml);
        }

        // FS2-1232 These have all been previously processed by NormaliseQueryXml
        private static void SetQueryColumns(IQueryRequest request, IDefinedPeriodRetriever definedPeriodRetriever, ICurrentDateTimeProvider currentDateTimeProvider)
        {
            var handler = new SetFsQueryColumnsHandler();
            handler.Handle(new SetFsQueryColumnsCommand
            {
                Query = request.InputQueryXml,
                DatabaseID = request.DatabaseID,
                DatabaseMetadata = request.DatabaseMetadata,
                CurrentDateTimeProvider = currentDateTimeProvider,
                DefinedPeriodRetriever = definedPeriodRetriever
            });
        }

        private IEnumerable<DatabaseQuery> CreateTrialBalanceLegacyQueries()
        {
            // Outside the FS app a single non-FS query is returned; in the FS app a balance sheet
            // query is followed by a profit and loss query.
            if (!Flags.IsFSApp)
            {
                return new[] {CreateTrialBalanceLegacyNonFsAppQuery()};
            }
            else
            {
                return new List<DatabaseQuery>
                {
                    CreateTrialBalanceLegacyBsQuery(),
                    CreateTrialBalanceLegacyPAndLQuery()
                };    
            }
        }

        private AdditionalQuery CreateTrialBalanceLegacyBsQuery()
        {
            // Only the balance sheet half gets multi-currency processing; the profit and loss half
            // is returned as generated.
            var query = QueryGenerator.CreateAdditionalQuery(new TrialBalanceLegacyBSQueryGenerator(Context, Request, Flags, DefinedPeriodRetriever), Request.InputQueryXml);
            MultiCurrency.Process(Request, new[] { query });
            return query;
        }

        private AdditionalQuery CreateTrialBalanceLegacyPAndLQuery()
        {
            return QueryGenerator.CreateAdditionalQuery(new TrialBalanceLegacyPAndLQueryGenerator(Context, Request, Flags, DefinedPeriodRetriever), Request.InputQueryXml);
        }

        private DatabaseQuery CreateTrialBalanceLegacyNonFsAppQuery()
        {
            return QueryGenerator.CreateDatabaseQuery(new TrialBalanceLegacyNonFsAppQueryGenerator(Context, Request, Flags, DefinedPeriodRetriever), Request.InputQueryXml);
        }
        
        private IEnumerable<DatabaseQuery> CreateLevelQueries()
        {
            var generator = GetModeQueryGenerator(Request.InputQueryXml.View.Mode);
            // One database query per level, deepest first, all built with the same mode generator
            // instance.
            var queries = CreateLevels().Select(queryXml => QueryGenerator.CreateDatabaseQuery(generator, queryXml)).ToArray();

            if (Request.InputQueryXml.IsBalanceSheet())
            {
                // After the reversal the last query is the top level with no parent levels, and
                // only it gets ShowNetZero.
                queries.Last().QueryXml.View.ShowNetZero = true;
            }

            if (Request.InputQueryXml.IsBalanceSheet() || Request.InputQueryXml.IsTrialBalance())
            {
                // Only balance sheets and trial balances go through multi-currency processing;
                // other modes keep their levels and columns.
                MultiCurrency.Process(Request, queries);
            }
            
            return queries;
        }

        private FinanceQueryGeneratorBase GetModeQueryGenerator(string mode)
        {
            // Cash flow uses the newer generator only when the financial statements module is
            // licensed; any other mode string throws ArgumentException.
            switch (mode)
            {
                case "FinancePAndL":
                    return new ProfitAndLossQueryGenerator(Context, Request, Flags, DefinedPeriodRetriever);
                case "FinanceBalanceSheet":
                    return new BalanceSheetQueryGenerator(Context, Request, Flags, DefinedPeriodRetriever);
                case "FinanceCashFlow":
                    return Context.LicensedModules.FinancialStatements
                        ? (FinanceQueryGeneratorBase)new CashFlowQueryGenerator(Context, Request, Flags, DefinedPeriodRetriever)
                        : new CashFlowLegacyQueryGenerator(Context, Request, Flags, DefinedPeriodRetriever);
                case "FinanceTrialBalance":
                    return new TrialBalanceQueryGenerator(Context, Request, Flags, DefinedPeriodRetriever);
                default:
                    throw new ArgumentException("Unknown level query node");
            }
        }

        private IEnumerable<DatabaseQuery> CreateAdditionalQueries()
        {
            // Checks run in this order, so a query is handled by the first kind it matches; profit
            // and loss gets no additional queries.
            if (Request.InputQueryXml.IsBalanceSheet())
            {
                return CreateAdditionalBalanceSheetQueries();
            }
            else if (Request.InputQueryXml.IsCashFlow())
            {
                return CreateAdditionalCashFlowQueries();
            }
            else if (Request.InputQueryXml.IsTrialBalance())
            {
                return CreateAdditionalTrialBalanceQueries();
            }

            return Enumerable.Empty<DatabaseQuery>();
        }

        private IEnumerable<DatabaseQuery> CreateAdditionalBalanceSheetQueries()
        {
            // The current year earnings query is added only when all three hold: the stream is
            // "Balance Sheet" or the query is finance custom, current year earnings are included,
            // and the database has at least one financial year band.
            var isBS = Request.InputQueryXml.View.Stream == "Balance Sheet" || Request.InputQueryXml.IsFinanceCustom();
            var includeCurrencyEarnings = Request.InputQueryXml.View.FinancialStatement.IncludeCurrentYearEarnings;
            var isAnyBand = Request.FinancialStatementService.FinancialYearBandService.GetFinancialYearBandsByDatabaseID.Handle(new Dorlavex.FS.Handlers.FinancialYearBand.GetFinancialYearBandsByDatabaseIDQuery { DatabaseID = Request.DatabaseID }).Any();
            return isBS && includeCurrencyEarnings && isAnyBand ? new[] { CreateBalanceSheetCurrentYearEarningsQuery() } : Enumerable.Empty<DatabaseQuery>();
        }

        private IEnumerable<DatabaseQuery> CreateAdditionalCashFlowQueries()
        {
            // The opening balance query always comes first; without the financial statements
            // module one legacy profit and loss query follows, otherwise the per-level balance
            // sheet queries and then the per-level retained earnings queries, each deepest level
            // first.
            var result = new List<DatabaseQuery> { CreateCashFlowOpeningBalanceQuery() };
            var xyzResults = !Context.LicensedModules.FinancialStatements
                ? new[] { CreateCashFlowLegacyProfitAndLossQuery() }
                : CreateCashFlowBSQueries().Concat(CreateCashFlowRetainedEarningsQueries());
            result.AddRange(xyzResults);
            return result;
        }

        private DatabaseQuery CreateBalanceSheetCurrentYearEarningsQuery()
        {
            return QueryGenerator.CreateAdditionalQuery(new BalanceSheetCurrentYearEarningsQueryGenerator(Context, Request, Flags, DefinedPeriodRetriever), Request.InputQueryXml);
        }

        private DatabaseQuery CreateCashFlowLegacyProfitAndLossQuery()
        {
            // we need to use a different query generator if not the FS module
            return QueryGenerator.CreateAdditionalQuery(new CashFlowLegacyPAndLQueryGenerator(Context, Request, Flags, DefinedPeriodRetriever), Request.InputQueryXml);
        }

        private DatabaseQuery CreateCashFlowOpeningBalanceQuery()
        {
            return QueryGenerator.CreateAdditionalQuery(new CashFlowOpeningBalanceQueryGenerator(Context, Request, Flags, DefinedPeriodRetriever), Request.InputQueryXml);
        }

        private IEnumerable<DatabaseQuery> CreateCashFlowBSQueries()
        {
            // Each level gets its own generator instance, unlike CreateLevelQueries, which shares
            // one.
            return CreateLevels().Select(queryXml
                => QueryGenerator.CreateAdditionalQuery(new CashFlowBSQueryGenerator(Context, Request, Flags, DefinedPeriodRetriever), queryXml));
        }

        private IEnumerable<DatabaseQuery> CreateCashFlowRetainedEarningsQueries()
        {
            return CreateLevels().Select(queryXml
                => QueryGenerator.CreateAdditionalQuery(new CashFlowRetainedEarningsQueryGenerator(Context, Request, Flags, DefinedPeriodRetriever), queryXml));
        }

        private IEnumerable<DatabaseQuery> CreateAdditionalTrialBalanceQueries()
        {
            return CreateLevels().Select(queryXml
                => QueryGenerator.CreateAdditionalQuery(new TrialBalancePAndLQueryGenerator(Context, Request, Flags, DefinedPeriodRetriever), queryXml));
        }

        /// <summary>
        /// Create the set of QueryXml level builder that will be used to generate the DatabaseQueries
        /// </summary>
        private IEnumerable<QueryXml> CreateLevels()
        {
            // One query per prefix of the dimensions: with [A, B, C], count 1 gives dimension A
            // with no levels, count 2 gives B under A, and count 3 gives C under A and B; Reverse
            // then yields C's query first. No dimensions gives an empty sequence, and as the
            // Select is deferred, each enumeration clones again.
            var levels = QueryXmlUtils.GetDimensions(Request.InputQueryXml);
            return Enumerable.Range(1, levels.Count)
                .Select(count => {
                    // Each level edits its own clone, so Dimension, PropertyLists and Levels can
                    // differ per level.
                    var queryXml = Request.InputQueryXml.Clone();
                    var allLevels = levels.Take(count).ToArray();
                    var curDimension = allLevels.Last();

                    SetQueryDimension(queryXml, curDimension);

                    // Existing levels are replaced, not merged: the parent levels become exactly
                    // the dimensions before the current one.
                    queryXml.View.Levels.Clear();
                    queryXml.View.Levels.AddRange(allLevels.Take(count - 1).Select(l => new QueryXml.Level(l)));

                    return queryXml;
                })
                .Reverse();
        }

        private IEnumerable<DatabaseQuery> CreateCalculationKeywordQueries(List<QueryXml.Column> columns)
        {
            var keywords = new List<ExpressionCalculationKeyword>();

            // Get Statement
            var statement = StatementUtilities.GetStatement(Request);

            // Parse the details
            foreach (var detail in statement.Details)
            {
                // Details without a parsed expression add no keywords.
                if (detail.ParsedExpression == null) continue;

                foreach (var functionCallStatement in detail.ParsedExpression.FunctionCalls)
                {
                    // Every function call becomes a keyword; any name other than bal, acc, stat or
                    // avg throws and stops the whole generation.
                    switch (functionCallStatement.FunctionName)
                    {
                        case "bal":
                            // bal takes the statement name from its first parameter and works out
                            // the entity type from the full parameter list.
                            keywords.Add(new BalanceSheetEntity
                            {
                                StatementName = functionCallStatement.Parameters.First(),
                                EntityType = BalanceSheetEntityTypes.GetEntityType(functionCallStatement.Parameters)
                            });
                            break;
                        case "acc":
                            keywords.Add(new AccountEntity
                            {
                                AccountCode = functionCallStatement.Parameters.First()
                            });
                            break;
                        case "stat":
                        case "avg":
                            // stat and avg share one keyword type, told apart by FunctionName,
                            // with Function holding the call's full content; whatever the
                            // parameter count, the first parameter is the stream and the last the
                            // measure.
                            keywords.Add(new StatKeyword {
                                // Parameters[0]: statname, Parameters[1]: accdim, Parameters[2]:val
                                // Parameters[0]: statname, Parameters[1]:val
                                MeasureName = functionCallStatement.Parameters.Last(), 
                                StreamName = functionCallStatement.Parameters.First(),
                                Function = functionCallStatement.Content,
                                FunctionName = functionCallStatement.FunctionName
                            });
                            break;
                        default:
                            throw new Exception("Expression calculation keyword mismatches.");
                    }
                }
            }

            // With no keywords the handler is never called, so no connection is asked for.
            if (keywords.Count == 0) return Enumerable.Empty<DatabaseQuery>();

            // The handler gets this generator's restrictions, connection factory, clock and period
            // retriever, the budget mappings fetched again for the database, and the deduplicated
            // columns of the deepest level query.
            return new CreateCalculationKeywordQueries().Handle(new CreateCalculationKeywordQueriesQuery
            {
                Context = Context,
                QueryFlags = Flags,
                Request = Request,
                DbConnectionRetriever = DbConnectionRetriever,
                ExpressionCalculationKeywords = keywords,
                Restrictions = Restrictions,
                DefinedPeriodRetriever = DefinedPeriodRetriever,
                CurrentDateTimeProvider = CurrentDateTimeProvider,
                BudgetMappings = Request.BudgetMappingsService.GetBudgetMappingsByDatabaseID.Handle(new Dorlavex.FS.Handlers.GetBudgetMappingsByDatabaseID.GetBudgetMappingsByDatabaseIDQuery { DatabaseID = Request.DatabaseID }).ToList(),
                Columns = columns,
                Statement = statement,
            });
        }

        /// <summary>
        /// Points the view at the dimension and makes sure that dimension's property list carries
        /// Code: a missing list is created with just Code, and an existing list gets Code only if
        /// no property has its Code flag set, so repeated calls add no duplicates.
        /// </summary>
        private static void SetQueryDimension(QueryXml queryXml, string dimension)
        {
            queryXml.View.Dimension = dimension;

            var propertyList = queryXml.View.PropertyLists.Find(p => p.Dimension == dimension);
            if (propertyList == null)
            {
                queryXml.View.PropertyLists.Add(new QueryXml.PropertyList(dimension)
                {
                    Properties =
                    {
                        new QueryXml.Property("Code")
                    }
                });
                return;
            }

            if (!propertyList.Properties.Exists(p => p.Code))
            {
                propertyList.Properties.Add(new QueryXml.Property("Code"));
            }
        }
    }
}
