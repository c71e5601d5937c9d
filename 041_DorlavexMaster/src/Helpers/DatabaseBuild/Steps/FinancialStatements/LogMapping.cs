using Shared.CQS;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    /// <summary>
    /// <para>
    /// The 'LogMapping' command handler is responsible for logging the total number of account mappings that were mapped.
    /// </para>
    /// </summary>
    internal class LogMapping : ICommandHandler<PerformAccountMappingsCommand>
    {
        /// <summary>
        /// The count reported is the row count of the latest finished run of the sync item, not the
        /// number of mappings added.
        /// </summary>
        public void Handle(PerformAccountMappingsCommand command)
        {
            var syncItemId = command.ItemContext.GetBySourceNameAndItemName(command.SyncItemSource, command.SyncItemName).ID;
            var rowCount = command.ItemContext.GetLastestFinishedLogCountersForItemId(syncItemId).RowCount;
            command.Logger.Log(new LogEntry("INFO", "Account Mappings Mapped", $"{rowCount} Account Mappings have been successfully mapped for '{command.TopLevelDimension}'."), true);
        }
    }
}
