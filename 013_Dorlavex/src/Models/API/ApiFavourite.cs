/*
 * Extends Favourite with the fields the API sends and receives. Deserialized JSON lands in
 * ApiSharedUsers, ApiSharedFolders, ApiExternalIDExpiresOn and Query. PopulateSharing and
 * PopulateXmlFromQuery then copy those values into the base sharing, expiry and Xml members. On
 * output, the ShouldSerialize methods let Json.NET leave out optional fields that are null or
 * blank.
 */
using Newtonsoft.Json;
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Dorlavex.Models.Helpers;
using Dorlavex.QueryModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UAParser;

namespace Dorlavex.Models.API
{
    public class ApiFavourite : Favourite
    {
        public bool HasExternalLink => !string.IsNullOrWhiteSpace(ExternalID);

        /// <summary>
        /// Count() walks the sequence on each read. After PopulateSharing that sequence is a lazy
        /// Select. A null list gives 0.
        /// </summary>
        public int NumberOfSharedUsers => SharedUsers?.Count() ?? 0;

        public bool? CanDelete { get; set; }

        public string DatabaseName { get; set; }

        public DateTime? LastOpenedDate { get; set; }

        public int? NumberOfSubscribers { get; set; }

        public string OwnersName { get; set; }

        public string Query { get; set; }

        public bool? IsFinancialModeQuery { get; set; }

        public string SolutionName { get; set; }

        public int? SubscriptionID { get; set; }

        [JsonConverter(typeof(GlobalIdentifierListConverter<UserId>))]
        public IEnumerable<int> SharedUserIDs { get; set; }

        public IEnumerable<int> SharedFolderIDs { get; set; }

        public IEnumerable<string> SharedFolderNames { get; set; }
        /// <summary>
        /// Comma-joined folder names, or null when neither SharedFolderNames nor SharedFolders is
        /// set.
        /// </summary>
        public string SharedFolderNamesString => GetSharedFolderNames();

        [JsonProperty("sharedUsers")]
        public IEnumerable<ApiSharedUser> ApiSharedUsers { get; set; }

        [JsonProperty("sharedFolders")]
        public IEnumerable<ApiSharedFolder> ApiSharedFolders { get; set; }

        [JsonProperty("externalIDExpiresOn")]
        public string ApiExternalIDExpiresOn { get; set; }

        /// <summary>
        /// Query must hold JSON. The callback turns each defined period ID into its name before the
        /// result is written back as an XML string.
        /// </summary>
        public void PopulateXmlFromQuery(Func<int, string> getDefinedPeriodNameByID)
        {
            var queryXml = QueryXml.FromJson(Query);
            queryXml.PopulateDefinedPeriodNames(getDefinedPeriodNameByID);
            Xml = queryXml.ToString();
        }

        /// <summary>
        /// Call after deserializing so the base members match the request. A null input list leaves
        /// its base member null. The Select projections are lazy, so fresh User and Folder objects
        /// are built on each enumeration.
        /// </summary>
        public void PopulateSharing()
        {
            SharedUsers = ApiSharedUsers?.Select(user => new User
            {
                ID = user.ID,
                Email = user.Email
            });
            SharedFolders = ApiSharedFolders?.Select(folder => new Folder
            {
                ID = folder.ID.GetValueOrDefault()
            });
            // The expiry string is parsed only when ExternalID is non-null. Otherwise any earlier
            // expiry is cleared.
            ExternalIDExpiresOn = ExternalID != null ? ExternalIDExpiry.ParseFromString(ApiExternalIDExpiresOn) : null;
        }

        private string GetSharedFolderNames()
        {
            if (SharedFolders == null && SharedFolderNames == null)
            {
                return null;
            }

            // Explicit names win over folder objects. For example, ["Sales", "Ops"] gives "Sales,
            // Ops", and an empty list gives "".
            var folderNames = SharedFolderNames ?? SharedFolders.Select(f => f.Name);

            return string.Join(", ", folderNames);
        }

        /// <summary>
        /// Json.NET calls ShouldSerializeX to decide whether to write property X.
        /// </summary>
        public bool ShouldSerializeCanDelete() => CanDelete != null;

        public bool ShouldSerializeDatabaseName() => !string.IsNullOrWhiteSpace(DatabaseName);

        public bool ShouldSerializeLastOpenedDate() => LastOpenedDate != null;

        public bool ShouldSerializeNumberOfSubscribers() => NumberOfSubscribers != null;

        public bool ShouldSerializeOwnersName() => !string.IsNullOrWhiteSpace(OwnersName);

        public bool ShouldSerializeQuery() => !string.IsNullOrWhiteSpace(Query);

        public bool ShouldSerializeIsFinancialModeQuery() => IsFinancialModeQuery != null;

        public bool ShouldSerializeSharedFolderIDs() => SharedFolderIDs != null;

        public bool ShouldSerializeSharedFolderNames() => SharedFolderNames != null;

        /// <summary>
        /// Uses the same null test as GetSharedFolderNames, so the string is written only when it
        /// would be non-null.
        /// </summary>
        public bool ShouldSerializeSharedFolderNamesString() => SharedFolderNames != null || SharedFolders != null;

        public bool ShouldSerializeSharedUserIDs() => SharedUserIDs != null;

        public bool ShouldSerializeSolutionName() => !string.IsNullOrWhiteSpace(SolutionName);
    }
}
