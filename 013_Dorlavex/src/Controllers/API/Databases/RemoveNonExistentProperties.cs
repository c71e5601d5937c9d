/*
 * Drops property columns from an account-mapping sync item when the database metadata no longer
 * defines them as account dimension properties. Handle resolves the item ID from the source and
 * item names and reads the item's current SQL column names. It then drops each column that starts
 * with "~~" but is not among the prefixed names of the metadata's account dimension properties.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.DatabaseMetadataHelpers;
using Dorlavex.FS.Models;
using Dorlavex.Master.Contexts.Item;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Databases
{
    public class RemoveNonExistentProperties
        : ICommandHandler<RemoveNonExistentPropertiesCommand>
    {
        public RemoveNonExistentProperties(IItemContext itemContext)
        {
            ItemContext = itemContext;
        }

        private IItemContext ItemContext { get; }

        public void Handle(RemoveNonExistentPropertiesCommand command)
        {
            int itemID = ItemContext
                .GetBySourceNameAndItemName(command.SyncSourceName, command.SyncItemName)
                .ID;
            var currentColumnNames = ItemContext.GetSQLColumns(itemID);
            var columnsToRemove = GetColumnsToRemove(
                command.DatabaseMetadata,
                currentColumnNames);

            foreach (var columnName in columnsToRemove)
            {
                ItemContext.DropColumn(
                    itemID,
                    columnName);
            }
        }

        private IEnumerable<string> GetAccountPropertyColumnNames(DatabaseMetadata metadata)
        {
            return from property in GetAccountDimensionProperties.ForMetadata(metadata)
                   select AccountMappingPrefixHelper.PrefixedColumnName(property.Name);
        }

        private IEnumerable<string> GetColumnsToRemove(
            DatabaseMetadata metadata,
            IEnumerable<string> currentColumnNames)
        {
            var currentAccountDimensionProperties =
                new HashSet<string>(GetAccountPropertyColumnNames(metadata));

            // Only "~~" columns are candidates, so AccountId, Mapping and dimension columns are
            // never dropped. If the metadata defines no properties, every "~~" column is dropped.
            // The query is lazy and runs as Handle loops over it.
            var columnsToRemove =
                from currentColumnName in currentColumnNames
                where currentColumnName.StartsWith("~~")
                where !currentAccountDimensionProperties.Contains(currentColumnName)
                select currentColumnName;

            return columnsToRemove;
        }
    }
}
