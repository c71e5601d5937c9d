/*
 * Loads a data table of account mappings into a named sync item by incrementing its data keyed on
 * AccountId, between starting and ending both the source and the item.
 */
using Dorlavex.SharedModels.CustomActions;
using Shared.CQS;
using System.Collections.Generic;
using System.Data;

namespace Dorlavex.Master.Contexts.FinancialStatements
{
    public class LoadAccountMappingsDataTableIntoSyncItem : ICommandHandler<LoadAccountMappingsDataTableIntoSyncItemCommand>
    {
        /// <summary>
        /// Single key column passed to IncrementDataByKey on every load.
        /// </summary>
        private static readonly List<string> KEY_COLUMN = new List<string>{ "AccountId" };

        public void Handle(LoadAccountMappingsDataTableIntoSyncItemCommand command)
        {
            var sourceStarted = false;
            var itemStarted = false;
            try
            {
                command.Sync.Sources.Start(command.SyncSourceName);
                sourceStarted = true;

                command.Sync.Items.Start(command.SyncSourceName, command.SyncItemName);
                itemStarted = true;

                command.Sync.Items.IncrementDataByKey(command.SyncSourceName, command.SyncItemName, command.DataTable, KEY_COLUMN);
            }
            finally
            {
                // The flags make the finally block end only what was started, item before source.
                // If starting the source throws, nothing is ended; if loading fails, both are
                // still ended before the exception propagates.
                if (itemStarted)
                {
                    command.Sync.Items.End(command.SyncSourceName, command.SyncItemName, 0);
                }
                if (sourceStarted)
                {
                    command.Sync.Sources.End(command.SyncSourceName);
                }
            }
        }
    }
    public class LoadAccountMappingsDataTableIntoSyncItemCommand
    {
        public DataTable DataTable { get; set; }

        public ISyncAPI Sync { get; set; }

        public string SyncItemName { get; set; }

        public string SyncSourceName { get; set; }
    }
}
