namespace Dorlavex.Sync.CrossRuntime.WebApi
{
    /// <summary>
    /// ClientMetadataDto.Type values the sync client sends for its items; the same strings as
    /// Dorlavex.Constants.Sync.ClientMetadataTypes.
    /// </summary>
    public static class ItemDtoConstants
    {
        public const string SyncClientSql = "SyncClient_SQL";
        public const string DorlavexDatabaseTable = "DorlavexDatabaseTable";
    }
}
