using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dorlavex.Sync.CrossRuntime.WebApi
{
    /// <summary>
    /// A sync item as the Web API sends and receives it (api/items, api/sources/{id}/items). The
    /// property names are the JSON names on both sides. ClientMetadata and
    /// IncrementalDataColumnNames also travel in their stored form, ClientMetadataJSON and
    /// IncrementalDataColumnNamesJSON, which read and write the same values.
    /// </summary>
    public class ItemDto
    {
        public int ID { get; set; }

        public int SourceID { get; set; }

        /// <summary>The item's source, when the server has it at hand; not sent.</summary>
        [JsonIgnore]
        public SourceDto Source { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// "Standard" (or null), "View" or "SplitView".
        /// </summary>
        public string Type { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// The view's SQL; views only.
        /// </summary>
        public string SQL { get; set; }

        public bool LooksLikeBudgetData { get; set; }

        public bool IsDisabled { get; set; }

        public bool IsLocked { get; set; }

        public bool IsSplitComponent { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// Set by the client when it could not read the item's name from its data (e.g. a sheet
        /// without a name).
        /// </summary>
        public bool NameDiscoveryFailed { get; set; }

        /// <summary>
        /// "ByKey", "ByDate", "RealTime", or null for a full or snapshot load.
        /// </summary>
        public string IncrementalProcessType { get; set; }

        public List<string> IncrementalDataColumnNames { get; set; } = new List<string>();

        [JsonIgnore]
        public string IncrementalDataColumnNamesJSON
        {
            get => IncrementalDataColumnNames == null ? null : JsonConvert.SerializeObject(IncrementalDataColumnNames);
            set => IncrementalDataColumnNames = value == null ? null : JsonConvert.DeserializeObject<List<string>>(value);
        }

        public string HwmColumn { get; set; }

        public ClientMetadataDto ClientMetadata { get; set; }

        [JsonIgnore]
        public string ClientMetadataJSON
        {
            get => ClientMetadata?.ToJson();
            set => ClientMetadata = value == null ? null : JsonConvert.DeserializeObject<ClientMetadataDto>(value);
        }

        /// <summary>
        /// "Daily", "Monthly" or "Custom - {name}"; null when the item is not a snapshot.
        /// </summary>
        public string SnapshotPeriod { get; set; }

        public string SnapshotTimezone { get; set; }

        public TimeSpan? SnapshotDayEnd { get; set; }

        public int? SnapshotRetentionDays { get; set; }

        [JsonIgnore]
        public bool IsView => Type == "View";

        [JsonIgnore]
        public bool IsSplitView => Type == "SplitView";

        [JsonIgnore]
        public bool IsRealTime => IncrementalProcessType == "RealTime";

        /// <summary>A null Type is taken as Standard.</summary>
        [JsonIgnore]
        public bool IsStandard => Type == null || Type == "Standard";

        /// <summary>A locked item's column mappings stay as they are.</summary>
        [JsonIgnore]
        public bool CanUpdateColumnMappings => !IsLocked;
    }
}
