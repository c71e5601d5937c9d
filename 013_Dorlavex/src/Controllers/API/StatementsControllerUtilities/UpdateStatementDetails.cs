/*
 * Replaces every detail row of a statement with the supplied set and keeps any account-mapping
 * sync item in step with the change. Handle captures the statement and its current details first.
 * It then runs the authorised replace and reads the details back. Next it pushes renamed and
 * deleted groups to the sync item, and finally clears this user's cached database metadata. If the
 * sync update throws, the captured details are written back and the exception propagates, so the
 * cache clear and the return are skipped.
 */
using System.Collections.Generic;
using Dorlavex.FS.Handlers.GetDetailsByStatementID;
using Dorlavex.FS.Handlers.GetStatementByID;
using Dorlavex.FS.Handlers.ReplaceStatementDetailsForStatement;
using Dorlavex.FS.Models;
using Dorlavex.FS.StatementStructure.AccountMappingUpdates;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts.FinancialStatements;
using Shared.CQS;

namespace Dorlavex.Controllers.API.StatementsControllerUtilities
{
    public class UpdateStatementDetails : IQueryHandler<UpdateStatementDetailsQuery, IEnumerable<StatementDetail>>
    {
        public UpdateStatementDetails(AppContext appContext, IDatabaseAuthoriser databaseAuthoriser)
        {
            AppContext = appContext;
            DatabaseAuthoriser = databaseAuthoriser;
        }

        private AppContext AppContext { get; }
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }

        public IEnumerable<StatementDetail> Handle(UpdateStatementDetailsQuery query)
        {
            // The statement is fetched for its DatabaseID, which authorisation and the cache clear
            // both need.
            var statement = AppContext.StatementsService.GetStatementByID.Handle(
                new GetStatementByIDQuery(query.StatementID));

            // Captured before the replace, these rows are the baseline for the difference check
            // and the copy restored on sync failure.
            var originalDetails = AppContext.StatementsService.GetDetailsByStatementID.Handle(
                new GetDetailsByStatementIDQuery(query.StatementID));

            var updatedDetails = UpdateDetails(query.StatementID, statement.DatabaseID, query.StatementDetails);

            // An exception here skips the cache clear and the return below.
            TryUpdateSyncItem(statement.DatabaseID, query.StatementID, originalDetails, updatedDetails);

            // Only the entry for this database and the current user is cleared.
            AppContext.Cache.UserDatabaseMetadataCache.Clear(statement.DatabaseID, AppContext.Cache.UserID);

            return updatedDetails;
        }

        IEnumerable<StatementDetail> UpdateDetails(
            int statementID, int databaseID, IEnumerable<StatementDetail> statementDetails)
        {
            // The reads in Handle run before this check, but the replace itself only happens after
            // it.
            DatabaseAuthoriser.AuthoriseManageFinanceCustomStatementsByID(databaseID);

            AppContext.StatementsService.ReplaceStatementDetailsForStatement.Handle(
                new ReplaceStatementDetailsForStatementCommand(statementID, statementDetails));

            // The details are read back from the service after the replace instead of returning
            // the caller's input.
            return AppContext.StatementsService.GetDetailsByStatementID.Handle(
                new GetDetailsByStatementIDQuery(statementID));
        }

        void TryUpdateSyncItem(
            int databaseID,
            int statementID,
            IEnumerable<StatementDetail> originalDetails,
            IEnumerable<StatementDetail> updatedDetails)
        {
            // Both names come from IDs alone: the source name from the database and the item name
            // from the statement.
            var syncSourceName = AccountMappingSyncDetails.GetAccountMappingSyncSourceName(databaseID);
            var syncSourceItemName = AccountMappingSyncDetails.GetAccountMappingSyncSourceItemName(statementID);

            bool syncItemExists = AppContext.Master.Items.DoesItemForSourceExist(syncSourceName, syncSourceItemName);

            // The differences are computed before the existence check, so this runs even when no
            // sync item exists.
            var renameResult = new GetStatementDetailDifferencesHandler().Handle(
                new GetStatementDetailDifferencesQuery { OldDetails = originalDetails, NewDetails = updatedDetails });

            // With no sync item, nothing needs syncing and the replaced details stay as they are.
            if (!syncItemExists)
            {
                return;
            }

            var command = new UpdateSyncItemCommand
            {
                SyncConnection = AppContext.GetSyncConnectionString(),
                SourceName = syncSourceName,
                ItemName = syncSourceItemName,
                RenamedGroups = renameResult.RenamedGroups,
                DeletedGroups = renameResult.DeletedGroups
            };

            try
            {
                // Only the group renames and deletions found by the difference check are sent.
                new UpdateAccountMappingsSyncItem().Handle(command);
            }

            // Sync has failed: revert the update to the statement
            // this is pretty flawed. Sync could have other types of failures and we're assuming it's
            // caused by renaming only. Extra flaw: there is no atomicity to this. what we assume is
            // the original set of statement details may not be what is actually in the database at this
            // point (someone else made a simultaneous call to this endpoint).
            catch
            {
                // The details captured at the start are written back, and the bare throw rethrows
                // the original exception with its stack trace.
                AppContext.StatementsService.ReplaceStatementDetailsForStatement.Handle(
                    new ReplaceStatementDetailsForStatementCommand(statementID, originalDetails));

                throw;
            }
        }
    }
}
