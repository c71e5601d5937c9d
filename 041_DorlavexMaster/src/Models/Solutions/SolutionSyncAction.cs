/*
 * Carries one post-sync action from a solution template and turns it into a create-or-update
 * request. SourceName and Sequence are not copied into the request, because the processor uses
 * them to find the sync source and to order the actions. ModifiedOn is not passed on either.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using Dorlavex.Master.PostSyncActions.CreateOrUpdate;

namespace Dorlavex.Master.Models.Solutions
{
    public class SolutionSyncAction
    {
        public int Sequence { get; set; }

        public string SourceName { get; set; }

        public string Name { get; set; }

        public string Sql { get; set; }

        public bool IsEnabled { get; set; }

        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// The optional target and snapshot fields are left out of the JSON when they are null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string TargetSourceName { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string TargetItemName { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string IncrementalProcessType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<string> IncrementalDataColumnNames { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SnapshotPeriod { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SnapshotTimezone { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TimeSpan? SnapshotDayEnd { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? SnapshotRetentionDays { get; set; }

        /// <summary>
        /// Fields are copied one for one, and IncrementalDataColumnNames is handed over as the same
        /// sequence object, not a copy.
        /// </summary>
        public PostSyncActionCreateOrUpdateRequest AsCreateOrUpdateRequest() {
            return new PostSyncActionCreateOrUpdateRequest() {
                Name = Name,
                Sql = Sql,
                IsEnabled = IsEnabled,
                TargetSourceName = TargetSourceName,
                TargetItemName = TargetItemName,
                IncrementalProcessType = IncrementalProcessType,
                IncrementalDataColumnNames = IncrementalDataColumnNames,
                SnapshotPeriod = SnapshotPeriod,
                SnapshotTimezone = SnapshotTimezone,
                SnapshotDayEnd = SnapshotDayEnd,
                SnapshotRetentionDays = SnapshotRetentionDays,
            };
        }
    }
}
