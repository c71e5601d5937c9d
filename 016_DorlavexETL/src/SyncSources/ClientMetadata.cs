using Newtonsoft.Json;

namespace Dorlavex.ETL.SyncSources
{
    /// <summary>
    /// Where a standard item's data comes from, as the client that syncs it describes it. Stored
    /// on the item as JSON (ToJson) with the same property names as the sync client's
    /// ClientMetadataDto.
    /// </summary>
    public class ClientMetadata
    {
        public string Type { get; set; }

        public string DatabaseDriver { get; set; }

        public string DatabaseType { get; set; }

        public bool IsFromDatabase { get; set; }

        public string FileExtension { get; set; }

        public string Delimiter { get; set; }

        public bool IsDesignerUpload { get; set; }

        public bool IsFromDirectory { get; set; }

        public string ParentName { get; set; }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
