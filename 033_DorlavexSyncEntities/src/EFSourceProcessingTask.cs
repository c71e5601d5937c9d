/*
 * Entity Framework entity for a queued processing task on a whole source, keeping the same fields
 * and status rules as EFItemProcessingTask but keyed by SourceID and linked to an EFUploadSession.
 * Status checks compare exact strings, and end states come from ProcessingStatus.EndStates.
 */
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Dorlavex.Constants.Sync;

namespace Dorlavex.Sync.Entities
{
    [Table("sync.SourceProcessingTask")]
    public class EFSourceProcessingTask : ISyncProcessingTaskEntity
    {
        public long ID { get; set; }

        [StringLength(40)]
        public string JobID { get; set; }

        [Required]
        public int SourceID { get; set; }

        [Required]
        [StringLength(20)]
        public string Status { get; set; }

        public int RequeueCount { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime? ProcessingStartTime { get; set; }

        public DateTime? CompleteTime { get; set; }

        public DateTime? LastRequeueTime { get; set; }

        /// <summary>
        /// The same limit as EFItemProcessingTask's LastRequeueReason.
        /// </summary>
        [StringLength(EFItemProcessingTask.REQUEUE_REASON_MAX_LENGTH)]
        public string LastRequeueReason { get; set; }

        public DateTime? LastHeartbeat { get; set; }

        public virtual EFUploadSession UploadSession { get; set; }

        public bool IsComplete()
        {
            return Status == "Complete";
        }

        public bool HasFailed()
        {
            return Status == "Failed";
        }

        public bool IsEndStated()
        {
            return ProcessingStatus.EndStates.Contains(Status);
        }


        /// <summary>
        /// True for any status in ProcessingStatus.EndStates except the exact string Complete.
        /// </summary>
        public bool IsInNonCompleteEndState()
        {
            return IsEndStated() && !IsComplete();
        }

        /// <summary>
        /// Only a null CompleteTime is filled, so the first finishing call sets the time and later
        /// ones change just the Status.
        /// </summary>
        public void SetToComplete(DateTime completeTime)
        {
            if(CompleteTime==null)
                CompleteTime = completeTime;

            Status = "Complete";
        }

        public void SetToFailed(DateTime completeTime)
        {
            if (CompleteTime == null)
                CompleteTime = completeTime;

            Status = "Failed";
        }

        /// <summary>
        /// Leaves CompleteTime untouched, so a task cancelled before finishing keeps a null
        /// CompleteTime.
        /// </summary>
        public void SetToCancelled()
        {
            Status = "Cancelled";
        }
    }
}
