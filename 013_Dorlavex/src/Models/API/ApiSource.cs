/*
 * Extends SourceDto with client details, owners, items, sync figures and linked solutions. Most
 * additions are nullable, and each nullable one has a ShouldSerialize method that drops it from
 * JSON when it is unset. That keeps responses small when a caller fills only some of them.
 */
using Dorlavex.Master.Models;
using Dorlavex.Sync.CrossRuntime.WebApi;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Dorlavex.Models.API
{
    public class ApiSource : SourceDto
    {
        public string ClientHostname { get; set; }
        public string ClientVersion { get; set; }

        /// <summary>
        /// Never serialized. Gives the first linked solution name, or null when there are no names
        /// or the list is null.
        /// </summary>
        [JsonIgnore]
        public string FirstLinkedSolutionName => LinkedSolutionNames?.FirstOrDefault();

        public bool? IsAPersonalSource { get; set; }

        public bool? IsCurrentUsersPersonalSource { get; set; }

        public IEnumerable<ItemDto> Items { get; set; }

        public DateTime? LastSuccessfulSync { get; set; }

        public double? LastSuccessfulSyncDuration { get; set; }

        public IEnumerable<string> LinkedSolutionNames { get; set; }

        public IEnumerable<Owner> Owners { get; set; }

        public int? SyncItemsCount { get; set; }

        public int? SyncScriptTotalCount { get; set; }

        public int? SyncScriptEnabledCount { get; set; }

        public bool? HasViews { get; set; }

        /// <summary>
        /// Script counts are written only when set, so a real 0 still appears.
        /// </summary>
        public bool ShouldSerializeSyncScriptTotalCount() => SyncScriptTotalCount != null;
        public bool ShouldSerializeSyncScriptEnabledCount() => SyncScriptEnabledCount != null;

        /// <summary>
        /// Empty or whitespace-only client values are treated as absent and left out.
        /// </summary>
        public bool ShouldSerializeClientHostname() => !string.IsNullOrWhiteSpace(ClientHostname);
        public bool ShouldSerializeClientVersion() => !string.IsNullOrWhiteSpace(ClientVersion);

        public bool ShouldSerializeIsUserSource() => IsAPersonalSource != null;
        public bool ShouldSerializeItems() => Items != null;
        public bool ShouldSerializeLastSuccessfulSync() => LastSuccessfulSync != null;
        public bool ShouldSerializeLastSuccessfulSyncDuration() => LastSuccessfulSyncDuration != null;
        public bool ShouldSerializeLinkedSolutionNames() => LinkedSolutionNames != null;
        public bool ShouldSerializeOwners() => Owners != null;
        public bool ShouldSerializeSyncItemsCount() => SyncItemsCount != null;
    }
}
