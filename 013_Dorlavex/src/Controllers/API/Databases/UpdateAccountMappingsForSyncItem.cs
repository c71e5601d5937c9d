/*
 * Writes edited account mappings into a sync item. Handle splits the incoming table into one table
 * per mapping and passes each one through MappingDatatableTrimmer. It then opens the item and
 * pushes each table as an incremental update keyed on AccountId. A finally block ends the item and
 * the source, so both are closed even when an update throws.
 */
using System.Collections.Generic;
using System.Data;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Databases
{
    public class UpdateAccountMappingsForSyncItem : ICommandHandler<UpdateAccountMappingsForSyncItemCommand>
    {
        /// <summary>
        /// AccountId is the only key column, so rows are matched per account within each mapping
        /// table.
        /// </summary>
        private static readonly List<string> KEY_COLUMN = new List<string> { "AccountId" };

        public void Handle(UpdateAccountMappingsForSyncItemCommand command)
        {
            // Splitting runs before Start, so a failure here leaves the item unopened and skips
            // the finally block.
            var separatedMappingsDataTables = SplitDataTableToMappingTables(command.DataTable);

            try
            {
                command.Sync.Items.Start(command.SourceName, command.ItemName);

                // We can't delete rows because the Mapping column is a composite primary key
                // We can't replace the DataTable because the EntityType would probably be
                // different to the previous version and a check would throw an exception.
                foreach (var mappingDataTable in separatedMappingsDataTables)
                {
                    command.Sync.Items.IncrementDataByKey(
                        command.SourceName,
                        command.ItemName,
                        mappingDataTable,
                        KEY_COLUMN);
                }
            }
            finally
            {
                // The item is ended with 0 and then the source is ended, on success and failure
                // alike.
                command.Sync.Items.End(
                    command.SourceName,
                    command.ItemName,
                    0);

                command.Sync.Sources.End(
                    command.SourceName);
            }
        }

        private IEnumerable<DataTable> SplitDataTableToMappingTables(DataTable dataTable)
        {
            IEnumerable<DataTable> mappingTables = new AccountMapping.MappingDatatableSplitter().Handle(new AccountMapping.MappingDatatableSplitterQuery()
                                                                                                  {
                                                                                                      MappingTable = dataTable
                                                                                                  });

            foreach (var mappingTable in mappingTables)
            {
                new AccountMapping.MappingDatatableTrimmer().Handle(mappingTable);
            }
            return mappingTables;
        }
    }
}
