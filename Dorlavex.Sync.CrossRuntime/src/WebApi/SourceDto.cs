using Newtonsoft.Json;
using System;

namespace Dorlavex.Sync.CrossRuntime.WebApi
{
    /// <summary>
    /// A sync source as the Web API sends and receives it (api/sources). The property names are
    /// the JSON names on both sides.
    /// </summary>
    public class SourceDto
    {
        public int ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The name shown for the source; the server sets it for a personal source.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// "Standard", "UserUpload", "Staging" or "InternalManaged".
        /// </summary>
        public string Type { get; set; }

        public string Status { get; set; }

        public string Notes { get; set; }

        public DateTime? LastUpdated { get; set; }

        public bool IsLocked { get; set; }

        public bool IsSuspended { get; set; }

        /// <summary>A locked source's column mappings stay as they are.</summary>
        [JsonIgnore]
        public bool CanUpdateColumnMappings => !IsLocked;
    }
}
