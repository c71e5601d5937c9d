/*
 * Entity Framework entity linking one item and its item log to an upload session, with status,
 * start and optional end time, the parts version, and the session events recorded for it. Its end
 * states come from UploadSessionStatus.EndStates, not from the processing task list.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Dorlavex.Constants.Sync;

namespace Dorlavex.Sync.Entities
{
    [Table("sync.ItemUploadSession")]
    public class EFItemUploadSession
    {
        /// <summary>
        /// The event collection starts empty so events can be added to a new session directly.
        /// </summary>
        public EFItemUploadSession()
        {
            UploadSessionEvents = new System.Collections.Generic.HashSet<EFUploadSessionEvent>();
        }

        public long ID { get; set; }

        [Required]
        public int ItemID { get; set; }

        [Required]
        public int ItemLogID { get; set; }

        public long UploadSessionID { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        [Required]
        [StringLength(20)]
        public string Status { get; set; }

        public virtual EFItemProcessingTask ItemProcessingTask { get; set; }

        public virtual EFUploadSession UploadSession { get; set; }

        public virtual System.Collections.Generic.ICollection<EFUploadSessionEvent> UploadSessionEvents { get; set; }

        public long? PartsVersion { get; set; }

        public bool IsComplete()
        {
            return Status == "Complete";
        }

        public bool IsEndStated()
        {
            return UploadSessionStatus.EndStates.Contains(Status);
        }

        /// <summary>
        /// True for any status in UploadSessionStatus.EndStates other than the exact string
        /// Complete.
        /// </summary>
        public bool IsInNonCompleteEndState()
        {
            return IsEndStated() && !IsComplete();
        }
    }
}
