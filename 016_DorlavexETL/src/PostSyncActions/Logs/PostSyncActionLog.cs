/*
 * Holds one recorded run of a post-sync action: a typed ID, start and end times, an integer
 * duration, and result and output text, all settable after construction.
 */
using System;

namespace Dorlavex.ETL.PostSyncActions.Logs
{
    public class PostSyncActionLog
    {
        public PostSyncActionLog(
            PostSyncActionLogId id,
            DateTime start,
            DateTime end,
            int duration,
            string result,
            string output)
        {
            ID = id;
            Start = start;
            End = end;
            Duration = duration;
            Result = result;
            Output = output;
        }


        public PostSyncActionLogId ID { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        /// <summary>
        /// Not derived from Start and End here; the constructor stores whatever value the caller
        /// passes.
        /// </summary>
        public int Duration { get; set; }

        public string Result { get; set; }

        public string Output { get; set; }
    }
}
