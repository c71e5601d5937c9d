using Newtonsoft.Json;
using System;
using System.Collections.Generic;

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

        /// <summary>The source's owners, as links to their users.</summary>
        public List<SourceOwnerLinkDto> OwnerLinks { get; set; }

        /// <summary>The one source that holds every user's shared uploads (exact, case-sensitive name).</summary>
        [JsonIgnore]
        public bool IsTheSharedUserUploadSource => string.Equals(Name, "Shared User Uploads");

        /// <summary>A locked source's column mappings stay as they are.</summary>
        [JsonIgnore]
        public bool CanUpdateColumnMappings => !IsLocked;
    }

    /// <summary>One owner of a source: the owning user's ID.</summary>
    public class SourceOwnerLinkDto
    {
        public int OwnerID { get; set; }
    }

    public static class SourceDtoExtensions
    {
        /// <summary>
        /// A personal source is one whose name starts with "User_" (case-sensitive), as on the sync entities.
        /// </summary>
        public static bool IsAPersonalSource(this SourceDto source) =>
            !string.IsNullOrEmpty(source.Name) && source.Name.StartsWith("User_");
    }
}
