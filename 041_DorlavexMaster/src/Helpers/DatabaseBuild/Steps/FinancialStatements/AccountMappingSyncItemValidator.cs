/*
 * Checks that the sync item named by a PerformAccountMappingsCommand exists and has usable
 * account-mapping columns before mappings are performed. Handle looks the item up by source and
 * name, fetches its SQL column names, then runs three checks in a fixed order: at least two
 * columns, an AccountId column, then a Mapping column. A failing check logs an ERROR through the
 * command's logger and throws NotValidException, so the first failure stops the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.CQS;
using Shared.Exceptions;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    internal class AccountMappingSyncItemValidator : ICommandHandler<PerformAccountMappingsCommand>
    {
        public void Handle(PerformAccountMappingsCommand command)
        {
            try
            {
                // A lookup failure surfaces as NotFoundException, which the catch below logs and
                // rethrows; NotValidException from the checks passes through this handler
                // uncaught.
                var syncItem = command.ItemContext.GetBySourceNameAndItemName(command.SyncItemSource, command.SyncItemName);
                var columns = command.ItemContext.GetSQLColumns(syncItem.ID);

                // The order decides the message: a column list of just "AccountId" fails this
                // count check and reports fewer than two columns, not a missing Mapping column.
                ValidateTheRightNumberOfColumnsArePresent(command, columns);
                ValidateThatTheAccountIdColumnExists(command, columns);
                ValidateThatTheMappingColumnExists(command, columns);    
            }
            catch (NotFoundException exception)
            {
                command.Logger.Log(new LogEntry("ERROR", "Validation", $"Sync item '{command.SyncItemName}' for source '{command.SyncItemSource}' was not found.", exception: exception), true);
                throw;
            }
        }

        private static void ValidateThatTheAccountIdColumnExists(PerformAccountMappingsCommand command, IEnumerable<string> columns)
        {
            ValidateTheSpecifiedColumnExists(command, columns, "AccountId");
        }

        private static void ValidateThatTheMappingColumnExists(PerformAccountMappingsCommand command, IEnumerable<string> columns)
        {
            ValidateTheSpecifiedColumnExists(command, columns, "Mapping");
        }

        private static void ValidateTheRightNumberOfColumnsArePresent(PerformAccountMappingsCommand command, IEnumerable<string> columns)
        {
            if (columns.Count() < 2)
            {
                var exception = new NotValidException("Item", "Columns not valid", "The specified sync item contains less than 2 columns");
                command.Logger.Log(new LogEntry("ERROR", "Validation", $"Sync item '{command.SyncItemName}' for source '{command.SyncItemSource}' has less than two columns.", exception: exception), true);
                throw exception;
            }
        }

        private static void ValidateTheSpecifiedColumnExists(PerformAccountMappingsCommand command, IEnumerable<string> columns, string columnName)
        {
            // Names are compared lower-cased with the invariant culture, so "ACCOUNTID" or
            // "accountid" satisfy "AccountId"; the check fails only when no column matches.
            if (columns.All(column => column.ToLowerInvariant() != columnName.ToLowerInvariant()))
            {
                var exception = new NotValidException("Item", "Columns not valid", $"{columnName} column is not present");
                command.Logger.Log(new LogEntry("ERROR", "Validation", $"Sync item '{command.SyncItemName}' for source '{command.SyncItemSource}' does not contain the required '{columnName}' column.", exception: exception), true);
                throw exception;
            }
        }
    }
}
