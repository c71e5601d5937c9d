/*
 * Shared base for the finance statement processors. The constructor stores its inputs and builds a
 * ResultTables using the formats of the highest level. ProcessResults runs the subclass step,
 * calls AdjustZeroEntityName on every level table and sorts the statement dimension's table. It
 * then returns the highest level as the select table and every other level as a summary result.
 * Level keys are expected to run from 1 to Count, because the highest level is looked up by Count.
 */
using Dorlavex.FS.Models;
using Dorlavex.Query.Extensions;
using Dorlavex.Query.Finance.QueryProcessing;
using Dorlavex.Query.Finance.Statement;
using Dorlavex.Query.Finance.Statement.SignAdjustment;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.InternalResult;
using Dorlavex.QueryModels;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.Query.Finance
{
    internal abstract class FinanceResultsProcessor
    {
        protected FinanceResultsProcessor(QueryXml originalQuery, IDictionary<int, DataTable> levelDataTables,
            IDictionary<int, List<string>> levelFormats, StatementWithDetails statement, StatementRows statementRows,
            List<Column> baseMeasureColumns, List<AdditionalQueryResult> otherQueryResults, IQueryFlags flags)
        {
            OriginalQuery = originalQuery;
            LevelDataTables = levelDataTables;
            LevelFormats = levelFormats;
            StatementRows = statementRows;
            Statement = (statement);
            BaseMeasureColumns = baseMeasureColumns;
            OtherQueryResults = otherQueryResults;
            Flags = flags;

            // With levels 1, 2 and 3 this reads LevelFormats[3]. If no key equals Count, the
            // indexer throws KeyNotFoundException.
            var selectFormats = LevelFormats[LevelFormats.Count];

            ResultTables = new ResultTables(originalQuery, levelDataTables, baseMeasureColumns, statement, selectFormats, flags);
        }

        protected ResultTables ResultTables { get; }
        protected StatementRows StatementRows { get; }
        protected StatementWithDetails Statement { get; }
        protected List<Column> BaseMeasureColumns { get; }
        protected IDictionary<int, List<string>> LevelFormats { get; }
        protected QueryXml OriginalQuery { get; }
        protected IDictionary<int, DataTable> LevelDataTables { get; }
        protected List<AdditionalQueryResult> OtherQueryResults { get; }
        protected IQueryFlags Flags { get; }

        /// <summary>
        /// Mode-specific work runs first so that the renaming and sorting see the rows it added.
        /// The sort must come before the split so that the select or summary tables carry the
        /// sorted order.
        /// </summary>
        public (DataTable selectDataTable, SummaryResultsCollection intermediateResults) ProcessResults()
        {
            ModeSpecificProcess();
            GroupUnmappedAccountsUnderSuspense();

            SortStatementDataTable();

            var selectDataTable = LevelDataTables[LevelDataTables.Count];

            var intermediateResults = new SummaryResultsCollection();
            // With levels 1 to 3, table 3 is returned as the select table, and levels 1 and 2
            // become summary results, each with its own formats and the statement details.
            foreach (var dataTable in LevelDataTables.Where(p => p.Key != LevelDataTables.Count))
            {
                intermediateResults.AddSummaryResult(dataTable.Value, dataTable.Key,
                    LevelFormats[dataTable.Key], Statement.Details);
            }

            return (selectDataTable, intermediateResults);
        }

        private void SortStatementDataTable()
        {
            // Without a top-level dimension there is no statement table to order.
            if (Statement.TopLevelDimension == null)
                return;

            // The level is the dimension's 1-based position among the query's dimensions. An
            // absent dimension gives -1 + 1 = 0, and TryGetValue then skips the sort unless a
            // level 0 table exists.
            var levelOfStatementDimension = QueryXmlUtils.GetDimensions(OriginalQuery).ToList().IndexOf(Statement.TopLevelDimension) + 1;
            if (!LevelDataTables.TryGetValue(levelOfStatementDimension, out var statementDataTable))
                return;

            var result = new StatementDataTableSorter(Statement.Details, statementDataTable);
            // The sorted table replaces the stored one, so later steps read the sorted version.
            LevelDataTables[levelOfStatementDimension] = result.Result();
        }

        protected void AdjustSigns()
        {
            // Subclasses call this from ModeSpecificProcess; it works on the shared ResultTables
            // and statement.
            new AdjustSignsForCustomStatement().Handle(new AdjustSignsForCustomStatementCommand
                { ResultTables = ResultTables, Statement = Statement });
        }

        protected abstract void ModeSpecificProcess();

        private void GroupUnmappedAccountsUnderSuspense()
        {
            foreach (var dataTable in LevelDataTables)
            {
                dataTable.Value.AdjustZeroEntityName();
            }
        }
    }
}
