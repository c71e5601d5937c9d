/*
 * Attaches cell comments to a successful query result, but only when the query's view mode is
 * "FinancePAndL". Any other result type or mode leaves the result untouched. Otherwise the query
 * XML is normalised first. Then the database, its cached metadata and the financial statement are
 * looked up. The result's row tree is flattened into one selection path per row. Those paths go to
 * the comment service with the user and the defined periods, and its answer replaces the result's
 * CellComments.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.FS;
using Dorlavex.FS.Models;
using Dorlavex.Master.CellComments;
using Dorlavex.Master.Models.CellComments;
using Dorlavex.QueryModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Controllers.API.Databases.Query
{
    public static class CellComments
    {
        public static void AddCellCommentsToResult(AppContext appContext, ICellCommentService cellCommentService, Identity.DatabaseId databaseID, QueryXml queryXml, DatabaseDataResult result)
        {
            // Only a successful result has rows to attach comments to, so any other result returns
            // unchanged.
            if (!(result is DatabaseDataSuccessfulResult successfulResult))
            {
                return;
            }

            if (queryXml.View.Mode != "FinancePAndL")
            {
                return;
            }

            // Normalisation runs before the statement and dimension lookups below, which read the
            // same queryXml.
            Dorlavex.Query.Finance.Utilities.QueryXmlUtils.NormaliseQueryXml(appContext.Master.LicenceSettings.Licence_Financial_Statements, appContext.BudgetMappingsService.GetBudgetMappingsByDatabaseID.Handle(new FS.Handlers.GetBudgetMappingsByDatabaseID.GetBudgetMappingsByDatabaseIDQuery
            {
                DatabaseID = databaseID.Value
            }), queryXml);
            var database = appContext.Master.DatabaseRepository.GetByID(databaseID.Value);
            var metadata = appContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);
            var statement = Dorlavex.Query.Finance.Utilities.StatementUtilities.GetStatement(appContext.StatementsService, appContext.Master.FinancialStatementService, databaseID, queryXml);
            var rowSelections = GetRowSelections(appContext, databaseID, queryXml, successfulResult);
            var cellComments = cellCommentService.Query(appContext.Master.User, databaseID, metadata, queryXml, statement, rowSelections, appContext.Master.DefinedPeriods).ToArray();
            successfulResult.CellComments = cellComments;
        }

        /// <summary>
        /// statementRows holds the names of statement lines that are calculations or balances,
        /// since those keys are selected through the statement rather than by code.
        /// </summary>
        private static IEnumerable<IList<Selection>> GetRowSelections(AppContext appContext, Identity.DatabaseId databaseID, QueryXml queryXml, DatabaseDataSuccessfulResult successfulResult)
        {
            var levels = Dorlavex.Query.Finance.Utilities.QueryXmlUtils.GetDimensions(queryXml);
            var statement = Dorlavex.Query.Finance.Utilities.StatementUtilities.GetStatement(appContext.StatementsService, appContext.Master.FinancialStatementService, databaseID, queryXml);
            var statementRows = statement.Details.Where(d => d.IsCalculation || d.IsBalance).Select(d => d.Name).ToArray();
            return successfulResult.Rows.SelectMany(row => GetRowSelections(statement, statementRows, levels, new List<Selection>(), row));
        }

        /// <summary>
        /// Recursive and pre-order: the first dimension applies to this row and the rest to its
        /// children, and each row's own path precedes its descendants'. Example: with dimensions
        /// [A, B], row "X" with child "Y" yields [A=X] then [A=X, B=Y]. Rows must not nest deeper
        /// than the dimension list, or First() throws.
        /// </summary>
        private static IEnumerable<IList<Selection>> GetRowSelections(Statement statement, ICollection<string> statementRows, IList<string> dimensions, IEnumerable<Selection> ancestors, RawRow row)
        {
            var dimension = dimensions.First();
            // On the statement's top-level dimension, a key naming a calculation or balance line
            // resolves through GetStatementSelection; every other key becomes a Code match on the
            // row key.
            var selection = !(dimension == statement.TopLevelDimension && statementRows.Contains(row.RawKey))
                ? new Selection(dimension, "Code", row.RawKey)
                {
                    Dimension = dimension,
                    Property = "Code",
                    Value = row.RawKey
                }
                : Master.CellComments.FinancialStatements.GetStatementSelection(statement.ID, row.RawKey);
            // A new list per row keeps siblings from appending to a shared path.
            var parent = new List<Selection>(ancestors) { selection };
            var rowSelections = row.ChildRows.SelectMany(child => GetRowSelections(statement, statementRows, dimensions.Skip(1).ToArray(), parent, child));
            return new[] { parent }.Concat(rowSelections);
        }
    }
}
