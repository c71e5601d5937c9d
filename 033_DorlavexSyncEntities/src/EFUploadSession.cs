/*
 * Entity Framework entity for an upload session of a source, identified by a GUID, with status,
 * start and end, a processing flag, a force-termination flag, its source log, its processing task,
 * per-item sessions and issues. Status and ProcessFlag are separate strings, each checked by exact
 * match, and end states come from UploadSessionStatus.EndStates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Dorlavex.Constants.Sync;

namespace Dorlavex.Sync.Entities
{
    [Table("sync.UploadSession")]
    public class EFUploadSession
    {
        /// <summary>
        /// Both child collections start empty so items and issues can be added before saving.
        /// </summary>
        public EFUploadSession()
        {
            ItemUploadSessions = new System.Collections.Generic.HashSet<EFItemUploadSession>();
            UploadSessionIssues = new System.Collections.Generic.HashSet<EFUploadSessionIssue>();
        }

        public long ID { get; set; }

        [Required]
        public int SourceID { get; set; }

        public Guid SessionGuid { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        [Required]
        [StringLength(20)]
        public string Status { get; set; }

        [Required]
        [StringLength(20)]
        public string ProcessFlag { get; set; }

        [Required]
        public bool ForceTermination { get; set; }

        public virtual EFSourceLog SourceLog { get; set; }

        public virtual EFSourceProcessingTask SourceProcessingTask { get; set; }

        public virtual System.Collections.Generic.ICollection<EFItemUploadSession> ItemUploadSessions { get; set; }

        public virtual System.Collections.Generic.ICollection<EFUploadSessionIssue> UploadSessionIssues { get; set; }

        public bool IsComplete()
        {
            return Status == "Complete";
        }

        /// <summary>
        /// ProcessFlag holds one value, so Ready and Terminal cannot both be true at once.
        /// </summary>
        public bool IsReadyForProcessing()
        {
            return ProcessFlag == "Ready";
        }

        public bool HasProcessingTerminated()
        {
            return ProcessFlag == "Terminal";
        }

        public bool IsEndStated()
        {
            return UploadSessionStatus.EndStates.Contains(Status);
        }

        /// <summary>
        /// Any end state from UploadSessionStatus.EndStates other than the exact string Complete.
        /// </summary>
        public bool IsInNonCompletedEndState()
        {
            return IsEndStated() && !IsComplete();
        }
    }
}
