/*
 * Turns an incoming finance report query into a custom-mode query whose columns are generated
 * explicitly. GenerateFrom fixes the order: Initialize builds NewQuery from a column-less clone of
 * the input and resolves the defined period and the user's local time. AddColumns fills columns
 * from either the custom-column or the standard-column handler, AddColumnHeaders labels them, and
 * AdjustColumns gives subclasses a last pass. Subclasses supply VarianceStreamSelector, which
 * picks the stream of a budget mapping used for variance and is passed both to the custom-column
 * handler and to GetVarianceStreams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Handlers;
using Dorlavex.FS.Models;
using Dorlavex.Query.Finance.CustomColumns;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.MeasureFormatting;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Dorlavex.Query.QueryProcessing.Finance.Handlers;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public abstract class FinanceQueryGeneratorBase
    {
        protected QueryXml OriginalQuery { get; set; }
        protected QueryXml NewQuery { get; set; }
        protected IDefinedPeriod DefinedPeriod { get; set; }
        protected DateTime UserNow { get; set; }
        protected IList<BudgetMapping> BudgetMappings { get; }
        protected GetFsCustomDataColumnsHandler GetFsCustomDataColumnsHandler { get; }
        protected GetFsDataColumnsHandler GetFsDataColumnsHandler { get; }
        protected SetFsDataColumnHeadersHandler SetFsDataColumnHeadersHandler { get; }
        protected DatabaseMetadata DatabaseMetadata { get; }
        protected IDefinedPeriodRetriever DefinedPeriodRetriever { get; }
        protected IQueryContext Context { get; }
        protected IQueryRequest OriginalQueryRequest { get; }
        protected IAppUser QueryUser { get; }
        protected IUserMeasureFormattingProvider UserMeasureFormattingProvider { get; }

        /// <summary>
        /// Loads the budget mappings for the request's database once, into a list, and builds the
        /// handlers. The data-columns handler gets a formatting provider scoped to this database
        /// and user, plus the hybrid-streams flag.
        /// </summary>
        protected FinanceQueryGeneratorBase(IQueryContext context, IQueryRequest originalQueryRequest, IQueryFlags flags, IDefinedPeriodRetriever definedPeriodRetriever)
        {
            Context = context;
            OriginalQueryRequest = originalQueryRequest;
            DatabaseMetadata = OriginalQueryRequest.DatabaseMetadata;
            DefinedPeriodRetriever = definedPeriodRetriever;
            UserMeasureFormattingProvider = context.UserMeasureFormattingProvider;

            BudgetMappings = originalQueryRequest.BudgetMappingsService.GetBudgetMappingsByDatabaseID.Handle(new Dorlavex.FS.Handlers.GetBudgetMappingsByDatabaseID.GetBudgetMappingsByDatabaseIDQuery()
            {
                DatabaseID = originalQueryRequest.DatabaseID
            }).ToList();
            
            QueryUser = OriginalQueryRequest.User;
            GetFsCustomDataColumnsHandler = new GetFsCustomDataColumnsHandler();
            
            var metadataLookupHelper = new MetadataLookupHelper(DatabaseMetadata);
            GetFsDataColumnsHandler = new GetFsDataColumnsHandler(new MeasureFormattingProvider(OriginalQueryRequest.DatabaseID, QueryUser.ID, UserMeasureFormattingProvider, metadataLookupHelper), flags.IsFSHybridStreams);

            SetFsDataColumnHeadersHandler = new SetFsDataColumnHeadersHandler(new PeriodTextGenerator(), new GenerateMatrixGroupTextHandler(OriginalQueryRequest.DatabaseMetadata, new GetFirstPropertyHandler(context.MasterConnectionString)));
        }

        public virtual QueryXml GenerateFrom(QueryXml inputQuery)
        {
            // The steps share state through NewQuery, DefinedPeriod and UserNow, so they must run
            // in this order. Overrides of Initialize must call the base first, because later steps
            // read what it sets.
            Initialize(inputQuery);
            AddColumns();
            AddColumnHeaders();
            AdjustColumns();

            return NewQuery;
        }

        protected virtual void Initialize(QueryXml inputQuery)
        {
            OriginalQuery = inputQuery;

            // Columns are cleared so the later steps start from an empty column list, and the mode
            // is set to Custom.
            NewQuery = (QueryXml) new QueryXmlBuilder(inputQuery.Clone())
                .ClearColumns()
                .WithMode("Custom");

            // Resolved from NewQuery rather than the input. Both AddColumns and AddColumnHeaders
            // read it.
            DefinedPeriod = DefinedPeriodRetriever.Retrieve(NewQuery, OriginalQueryRequest.DatabaseID);
            UserNow = Shared.Utilities.DateTimeNowWithTimezone(QueryUser.TimeZoneInfo);
        }

        /// <summary>
        /// Retrieves the data columns and adds them to the new query.
        /// </summary>
        protected virtual void AddColumns()
        {
            // Custom finance queries get their columns from the custom-column handler, which
            // receives VarianceStreamSelector as a delegate.
            if (OriginalQuery.IsFinanceCustom())
            {
                var newFsColumns = GetFsCustomDataColumnsHandler.Handle(new GetFsCustomDataColumns
                {
                    OriginalQuery = OriginalQuery,
                    DatabaseID = OriginalQueryRequest.DatabaseID,
                    QueryUser = QueryUser,
                    UserMeasureFormattingProvider = UserMeasureFormattingProvider,
                    DatabaseMetadata = DatabaseMetadata,
                    BudgetMappings = BudgetMappings,
                    VarianceStreamSelector = VarianceStreamSelector
                }).ToList();

                NewQuery.Columns.AddRange(newFsColumns);
                // After the custom columns are added, all six view inclusion flags are cleared on
                // the new query.
                NewQuery.View.IncludeLastPeriod = false;
                NewQuery.View.IncludePeriods = false;
                NewQuery.View.IncludePrevious = false;
                NewQuery.View.IncludePriorPrevious = false;
                NewQuery.View.IncludeStream = false;
                NewQuery.View.IncludeVariance = false;
            }
            else
            {
                // Standard reports derive columns from the view's include flags, matrix criteria,
                // stream and budget period. Matrix and FinancialStatement are read null-safely,
                // but First throws if the view has no measures, and only the first measure is
                // used.
                var queryInputs = new GetFsDataColumns
                {
                    IncludePrevious = NewQuery.View.IncludePrevious, 
                    IncludePriorPrevious = NewQuery.View.IncludePriorPrevious, 
                    IncludeLastPeriod = NewQuery.View.IncludeLastPeriod,
                    IncludePeriods = NewQuery.View.IncludePeriods, 
                    HideTotal = NewQuery.View.HideTotal,
                    MatrixCriteriaList = NewQuery.Matrix?.CriteriaList,
                    Stream = NewQuery.View.Stream,
                    DefinedPeriod = DefinedPeriod,
                    DatabaseMetadata = DatabaseMetadata,
                    UserNow = UserNow,
                    VarianceStreamMaps = GetVarianceStreams(),
                    BudgetPeriod = NewQuery.View.FinancialStatement?.BudgetPeriod,
                    Measure = NewQuery.View.Measures.First().Name
                };
                
                var outputColumns = GetFsDataColumnsHandler.Handle(queryInputs);
                NewQuery.Columns.AddRange(outputColumns);
            }
        }

        protected virtual void AddColumnHeaders()
        {
            // Runs after the columns exist, because the command is handed NewQuery with its
            // generated columns.
            SetFsDataColumnHeadersHandler.Handle(new SetFsDataColumnHeadersCommand
            {
                BudgetMappings = BudgetMappings,
                QueryXml = NewQuery,
                DatabaseMetadata = DatabaseMetadata,
                DefinedPeriod = DefinedPeriod,
                UserNow = UserNow,
                DatabaseID = OriginalQueryRequest.DatabaseID,
                DefinedPeriodRetriever = DefinedPeriodRetriever
            });
        }
        
        /// <summary>
        /// Yields (StreamName, StreamValue) pairs. Example: view mappings ["Budget A"] joined with
        /// a stored mapping named Budget A whose selected stream is Profit and Loss gives ("Budget
        /// A", "Profit and Loss"). A pair whose selected stream is the _NONE__SELECTED_ marker is
        /// dropped.
        /// </summary>
        protected IEnumerable<(string StreamName, string StreamValue)> GetVarianceStreams()
        {
            // With streams excluded from the view, no variance streams are returned, whatever
            // budget mappings are set.
            if (!NewQuery.View.IncludeStream)
                return Enumerable.Empty<(string StreamName, string StreamValue)>();
            
            if (NewQuery.View.BudgetMappings.Any())
            {
                // Inner join: view names without a matching stored mapping are skipped, and a name
                // matching several stored mappings yields one pair for each.
                return NewQuery.View.BudgetMappings.Join(
                        BudgetMappings,
                        name => name,
                        b => b.Name,
                        (budget, budgetMapping) => (budget, VarianceStreamSelector(budgetMapping)))
                    .Where(t => t.Item2 != "_NONE__SELECTED_");
            }

            //For profit and loss reports, we used the 'Streams' selected in the report for the variance stream
            if (!Context.LicensedModules.FinancialStatements && OriginalQuery.IsProfitAndLoss())
            {
                // Each variance stream name serves as both the stream name and its value.
                return OriginalQuery.View.VarianceStreams.Select(s => (s.Name, s.Name));
            }

            // Reached when the financial statements module is licensed or the report is not profit
            // and loss, and the view has no budget mappings.
            return Enumerable.Empty<(string StreamName, string StreamValue)>();
        }

        /// <summary>
        /// Allow child generator to adjust the columns after all columns are added and before returning (for example, cash flow retained earnings sets the stream of each column)
        /// </summary>
        protected virtual void AdjustColumns()
        {
        }

        /// <summary>
        /// Adds the retained earnings dimension as a level in the query.
        /// This is used because we aggregrate using the row/cols specified in the query but that contains the 
        /// base row/cols of the report and not the row/cols specified by the DataPointBase (in the column)
        /// </summary>
        protected void AddRetainedEarningsLevel()
        {
            var retainedEarningsGroup = RetainedEarningsUtilities.GetRetainedEarnings(OriginalQueryRequest);
            // With no retained-earnings dimension configured (null, empty or whitespace), the
            // query levels are left unchanged.
            if (string.IsNullOrWhiteSpace(retainedEarningsGroup.Dimension))
                return;

            // Prepended ahead of the existing levels only if absent, so repeated calls do not add
            // it twice.
            NewQuery.PrependIfNotExistLevels(new[] { retainedEarningsGroup.Dimension });
        }

        /// <summary>
        /// Returning _NONE__SELECTED_ for a mapping excludes that mapping from GetVarianceStreams.
        /// </summary>
        protected abstract string VarianceStreamSelector(BudgetMapping budgetMapping);
    }
}
