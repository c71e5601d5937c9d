/*
 * Handles a command that adds a finance database's customisable statements to a build request.
 * Non-finance databases return at once. The source-name lookup's result is not kept, and the
 * statement query runs only if that lookup does not throw NotFoundException. Statements that are
 * not deleted and are of the Profit and Loss, Balance Sheet or Cash Flow type each get an
 * item-name lookup and are then added. A NotFoundException at any step ends the handling silently.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FS.Handlers.GetStatementsByDatabaseID;
using Dorlavex.Master.Contexts.FinancialStatements;
using Dorlavex.Master.Models;
using Shared.CQS;
using Shared.Exceptions;

namespace Dorlavex.Master.Contexts.DatabaseAction
{
    internal class PopulateAccountMappingsSyncItemDetails : ICommandHandler<PopulateAccountMappingsSyncItemDetailsCommand>
    {
        public PopulateAccountMappingsSyncItemDetails(IQueryHandler<GetStatementsByDatabaseIDQuery, IEnumerable<FS.Models.Statement>> statementsForDatabase)
        {
            StatementsForDatabase = statementsForDatabase;
        }

        private IQueryHandler<GetStatementsByDatabaseIDQuery, IEnumerable<FS.Models.Statement>> StatementsForDatabase { get; }

        /// <summary>
        /// Adds the non-deleted customisable statements of the given finance database to the DatabaseBuildRequest.
        /// Does nothing if the database is not a finance database or if no account mapping source is found.
        /// The DatabaseBuildRequest argument should be populated with a database.
        /// </summary>
        public void Handle(PopulateAccountMappingsSyncItemDetailsCommand command)
        {
            // The request's Database must already be set, because it is dereferenced here.
            if (!command.BuildRequestToPopulate.Database.IsFinance)
            {
                return;
            }

            try
            {
                AccountMappingSyncDetails.GetAccountMappingSyncSourceName(command.BuildRequestToPopulate.Database.ID);

                var statements = StatementsForDatabase.Handle(new GetStatementsByDatabaseIDQuery
                {
                    DatabaseID = command.BuildRequestToPopulate.Database.ID
                }).Where(statement => !statement.IsDeleted && IsCustomisableStatementType(statement));

                foreach (var statement in statements)
                {
                    // If this throws NotFoundException, the statements added before it stay in the
                    // request, leaving a partial list.
                    AccountMappingSyncDetails.GetAccountMappingSyncSourceItemName(statement.ID);
                    command.BuildRequestToPopulate.Statements.Add(statement);
                }
            }
            catch (NotFoundException)
            {
            }
        }

        private bool IsCustomisableStatementType(FS.Models.Statement statement)
        {
            // This is an exact, case-sensitive match on the three statement type names.
            return statement.Type == "Profit and Loss" || statement.Type == "Balance Sheet" || statement.Type == "Cash Flow";
        }
    }
}
