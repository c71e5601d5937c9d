using Newtonsoft.Json;

namespace Dorlavex.Sync.CrossRuntime
{
    /// <summary>
    /// What the sync client knows about where an item's data comes from. It travels as JSON in
    /// ItemDto.ClientMetadataJSON and is stored on the item as it is.
    /// </summary>
    public class ClientMetadataDto
    {
        /// <summary>
        /// The kind of client item, e.g. WebApi.ItemDtoConstants.SyncClientSql or "APIv2".
        /// </summary>
        public string Type { get; set; }

        public string DatabaseDriver { get; set; }

        public string DatabaseType { get; set; }

        public bool IsFromDatabase { get; set; }

        public string FileExtension { get; set; }

        public string Delimiter { get; set; }

        public bool IsDesignerUpload { get; set; }

        public bool IsFromDirectory { get; set; }

        /// <summary>
        /// The name of the item this one was split from, if any.
        /// </summary>
        public string ParentName { get; set; }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
