/*
 * Entity Framework entity for a queued processing task on one item, tracking its job, status text,
 * requeue count and reason, timestamps and heartbeat, with a link to its EFItemUploadSession.
 * Status checks compare exact strings, and the end-state check looks the status up in
 * ProcessingStatus.EndStates. The setters move the task to Complete, Failed or Cancelled.
 */
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Dorlavex.Constants.Sync;

namespace Dorlavex.Sync.Entities
{
    [Table("sync.ItemProcessingTask")]
    public class EFItemProcessingTask : ISyncProcessingTaskEntity
    {
        /// <summary>
        /// Const so that the StringLength attribute below and EFSourceProcessingTask share the same
        /// 127-character limit.
        /// </summary>
        public const int REQUEUE_REASON_MAX_LENGTH = 127;

        public long ID { get; set; }

        [StringLength(40)]
        public string JobID { get; set; }

        [Required]
        public int ItemID { get; set; }

        [Required]
        [StringLength(20)]
        public string Status { get; set; }

        public int RequeueCount { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime? ProcessingStartTime { get; set; }

        public DateTime? CompleteTime { get; set; }

        public DateTime? LastRequeueTime { get; set; }

        [StringLength(REQUEUE_REASON_MAX_LENGTH)]
        public string LastRequeueReason { get; set; }

        public DateTime? LastHeartbeat { get; set; }

        public virtual EFItemUploadSession ItemUploadSession { get; set; }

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

        public bool IsInNonCompleteEndState()
        {
            return IsEndStated() && !IsComplete();
        }

        /// <summary>
        /// CompleteTime keeps its first value: a task failed at 10:00 and completed at 10:05 ends
        /// as Complete with CompleteTime 10:00.
        /// </summary>
        public void SetToComplete(DateTime completeTime)
        {
            if (CompleteTime == null)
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
        /// Changes Status only; CompleteTime is left as it was.
        /// </summary>
        public void SetToCancelled()
        {
            Status = "Cancelled";
        }
    }
}
