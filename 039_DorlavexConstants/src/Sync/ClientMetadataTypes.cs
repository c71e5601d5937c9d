/*
 * Holds string codes for client metadata types, covering API versions, custom and post-sync
 * actions, connectors, internal use, database tables, spreadsheets, SQL, text and file uploads.
 */
namespace Dorlavex.Constants.Sync
{
    public static class ClientMetadataTypes
    {
        public const string API_V1 = "APIv1";
        public const string API_V2 = "APIv2";
        public const string CUSTOM_ACTION = "CustomAction";
        public const string CONNECTOR = "Connector";
        public const string INTERNAL = "Internal";
        public const string DORLAVEX_DATABASE_TABLE = "DorlavexDatabaseTable";
        public const string POST_SYNC_ACTION = "PostSyncAction";
        public const string SPREADSHEET = "Spreadsheet";
        public const string SQL = "SQL";
        /// <summary>
        /// The "SyncClient_" codes are separate strings from the plain ones above, so "SQL" and
        /// "SyncClient_SQL" are different values.
        /// </summary>
        public const string SYNC_CLIENT_FILE = "SyncClient_File";
        public const string SYNC_CLIENT_SPREADSHEET = "SyncClient_Spreadsheet";
        public const string SYNC_CLIENT_SQL = "SyncClient_SQL";
        public const string TEXT = "Text";
        public const string FILE_UPLOADER = "FileUploader";
    }
}
