/*
 * Flat transfer shape for a post-sync action, carrying its SQL, target source and item,
 * incremental and snapshot settings, and job state as plain strings and numbers.
 * AsSolutionSyncAction maps it to a SolutionSyncAction under a source name and sequence supplied
 * by the caller.
 */
using System;
using System.Collections.Generic;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.Master.Models.Solutions;
using Dorlavex.Master.PostSyncActions.Jobs;
using Dorlavex.SharedModels;

namespace Dorlavex.Master.PostSyncActions
{
    public class PostSyncActionDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int SourceId { get; set; }
        public string Sql { get; set; }
        public bool IsEnabled { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string TargetSourceName { get; set; }
        public string TargetItemName { get; set; }
        public string IncrementalProcessType { get; set; }
        public IEnumerable<string> IncrementalDataColumnNames { get; set; }
        public string SnapshotPeriod { get; set; }
        public string SnapshotTimezone { get; set; }
        public TimeSpan? SnapshotDayEnd { get; set; }
        public int? SnapshotRetentionDays { get; set; }

        /// <summary>
        /// The job fields are strings and nullable values, so an action with no execution job can
        /// leave them all null.
        /// </summary>
        public string Type { get; set; }
        public string JobId { get; set; }
        public string JobStatus { get; set; }
        public DateTime? JobStart { get; set; }
        public string JobMessage { get; set; }

        /// <summary>
        /// Copies only the definition fields; Id, SourceId, Type and the job fields are not carried
        /// over, and SourceName and Sequence come from the arguments rather than from SourceId.
        /// IncrementalDataColumnNames is assigned by reference, so both objects share the same
        /// sequence.
        /// </summary>
        public SolutionSyncAction AsSolutionSyncAction(string sourceName, int sequence) => new SolutionSyncAction
        {
            SourceName = sourceName,
            Sequence = sequence,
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
            ModifiedOn = ModifiedOn
        };
    }
}
