/*
 * File names for an item part's stored metadata and column definitions, both JSON files.
 */
namespace Dorlavex.Master.Constants
{
    public static class ItemPartStorageConstants
    {
        public const string PARTS_METADATA_FILE_NAME = "metadata.json";

        public const string COLUMN_DEFINITIONS_FILE_NAME = "columns.json";
    }
}
