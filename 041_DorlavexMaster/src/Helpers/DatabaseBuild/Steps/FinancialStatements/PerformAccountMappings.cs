/*
 * Processes account mappings only when the sync item exists for the source. It logs the start,
 * runs the sync item validator, applies the account mappings and then logs the row count. Because
 * the validator runs first, an exception from it stops the run before ApplyAccountMappings can
 * change the project.
 */
using Shared.CQS;
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    /// <summary>
    /// <para>
    /// The 'PerformAccountMappings' command handler is responsible for applying account mapping requirements against a provided sync item (and subsequently a dataitem).
    /// </para>
    /// </summary>
    internal class PerformAccountMappings : ICommandHandler<PerformAccountMappingsCommand>
    {
        public void Handle(PerformAccountMappingsCommand command)
        {
            // If the item is missing, the method returns with no log entry and no error.
            if (command.ItemContext.DoesItemForSourceExist(command.SyncItemSource, command.SyncItemName))
            {
                command.Logger.Log(new LogEntry("INFO", "Account Mappings", $"Account mappings are being processed using sync item '{command.SyncItemName}' for source '{command.SyncItemSource}'."), true);

                new AccountMappingSyncItemValidator().Handle(command);

                new ApplyAccountMappings().Handle(new ApplyAccountMappingsCommand
                {
                    ItemContext = command.ItemContext,
                    Project = command.Project,
                    SyncItemName = command.SyncItemName,
                    SyncItemSource = command.SyncItemSource,
                    Logger = command.Logger,
                    TopLevelDimension = command.TopLevelDimension,
                    StatementName = command.StatementName,
                    BuildDatabaseConnection = command.BuildDatabaseConnection
                });

                // The count comes from the latest finished log counters for this sync item.
                new LogMapping().Handle(command);
            }
        }
    }
}
