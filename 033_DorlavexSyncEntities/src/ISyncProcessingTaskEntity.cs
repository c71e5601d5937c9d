/*
 * State tracked for a queued processing task: status, completion time, heartbeat, and requeue
 * count, time and reason.
 */
using System;

namespace Dorlavex.Sync.Entities
{
    public interface ISyncProcessingTaskEntity
    {
        long ID { get; set; }

        DateTime? CompleteTime { get; set; }
        int RequeueCount { get; set; }
        string Status { get; set; }
        DateTime? LastRequeueTime { get; set; }
        string LastRequeueReason { get; set; }
        DateTime? LastHeartbeat { get; set; }
    }
}
