/*
 * Extends Dashboard with the fields the API sends and receives. PopulateSharing turns the incoming
 * sharing lists and expiry string into the base model's values. The ShouldSerialize methods follow
 * Json.NET's naming convention, so null or blank members are left out of the output.
 */
using Newtonsoft.Json;
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Dorlavex.Models.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Models.API
{
    public class ApiDashboard : Dashboard
    {
        /// <summary>
        /// Prefers SharedFolderNames and falls back to the names in SharedFolders, returning null
        /// when both are null. For example, ["A", "B"] becomes "A, B".
        /// </summary>
        private string GetSharedFolderNames()
        {
            if (SharedFolders == null && SharedFolderNames == null)
            {
                return null;
            }
            var folderNames = SharedFolderNames ?? SharedFolders.Select(f => f.Name);
            return string.Join(", ", folderNames);
        }

        [JsonConverter(typeof(GlobalIdentifierListConverter<UserId>))]
        public IEnumerable<int> SharedUserIDs { get; set; }

        public int? SubscriptionID { get; set; }
        public bool? CanDelete { get; set; }

        public string SolutionName { get; set; }

        public bool? IsEditable { get; set; }

        public string OwnersName { get; set; }

        public int NumberOfSubscribers { get; set; }

        /// <summary>
        /// A null SharedUserIDs counts as 0 rather than throwing.
        /// </summary>
        public int NumberOfSharedUsers => SharedUserIDs?.Count() ?? 0;

        public IEnumerable<int> SharedFolderIDs { get; set; }

        public IEnumerable<string> SharedFolderNames { get; set; }

        public string SharedFolderNamesString => GetSharedFolderNames();

        public DateTime? LastOpenedDate { get; set; }

        public IEnumerable<int> DatabaseIDs { get; set; }

        public bool HasExternalLink => !string.IsNullOrWhiteSpace(ExternalID);

        [JsonProperty("sharedUsers")]
        public IEnumerable<ApiSharedUser> ApiSharedUsers { get; set; }

        [JsonProperty("sharedFolders")]
        public IEnumerable<ApiSharedFolder> ApiSharedFolders { get; set; }

        [JsonProperty("externalIDExpiresOn")]
        public string ApiExternalIDExpiresOn { get; set; }

        /// <summary>
        /// Copies only ID and Email for users and only ID for folders, and a missing folder ID
        /// becomes 0. The expiry string is parsed only when ExternalID is set; otherwise
        /// ExternalIDExpiresOn is cleared to null.
        /// </summary>
        public void PopulateSharing()
        {
            SharedUsers = ApiSharedUsers?.Select(user => new User { ID = user.ID, Email = user.Email });
            SharedFolders = ApiSharedFolders?.Select(folder => new Folder { ID = folder.ID.GetValueOrDefault() });
            ExternalIDExpiresOn = ExternalID != null ? ExternalIDExpiry.ParseFromString(ApiExternalIDExpiresOn) : null;
        }

        public bool ShouldSerializeSharedUserIDs()
        {
            return this.SharedUserIDs != null;
        }

        public bool ShouldSerializeCanDelete()
        {
            return CanDelete.HasValue;
        }

        public bool ShouldSerializeOwnersName()
        {
            return !string.IsNullOrWhiteSpace(OwnersName);
        }

        public bool ShouldSerializeSharedFolderNames()
        {
            return this.SharedFolderNames != null;
        }

        public bool ShouldSerializeSharedFolderIDs()
        {
            return this.SharedFolderIDs != null;
        }

        /// <summary>
        /// Uses the same null test as GetSharedFolderNames, so the joined string is omitted exactly
        /// when it would be null.
        /// </summary>
        public bool ShouldSerializeSharedFolderNamesString()
        {
            return this.SharedFolderNames != null || this.SharedFolders != null;
        }

        public bool ShouldSerializeLastOpenedDate()
        {
            return LastOpenedDate.HasValue;
        }

        public bool ShouldSerializeDatabaseIDs()
        {
            return this.DatabaseIDs != null;
        }
        
        public bool ShouldSerializeSolutionName()
        {
            return !string.IsNullOrWhiteSpace(SolutionName);
        }
    }
}
