/*
 * Immutable request that names an item by ID and holds the column mappings to apply to it, stored
 * as given.
 */
using System.Collections.Generic;


namespace Dorlavex.Sync.Server.Item.Columns
{
    public class UpdateColumnMappingsCommand
    {
        public UpdateColumnMappingsCommand(int itemID, IEnumerable<ColumnMapping> columnMappings)
        {
            ItemID = itemID;
            ColumnMappings = columnMappings;
        }

        public int ItemID { get; }

        public IEnumerable<ColumnMapping> ColumnMappings { get; }
    }
}
