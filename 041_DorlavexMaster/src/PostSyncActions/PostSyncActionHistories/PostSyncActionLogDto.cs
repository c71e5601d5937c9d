using System;

namespace Dorlavex.Master.PostSyncActions.PostSyncActionHistories
{
    /// <summary>
    /// One run of a post-sync action as the log list shows it; long output is shortened and
    /// flagged as truncated.
    /// </summary>
    public class PostSyncActionLogDto
    {
        public PostSyncActionLogDto(int id, DateTime start, DateTime end, int duration, string result, string output, bool isOutputTruncated)
        {
            Id = id;
            Start = start;
            End = end;
            Duration = duration;
            Result = result;
            Output = output;
            IsOutputTruncated = isOutputTruncated;
        }

        public int Id { get; }
        public DateTime Start { get; }
        public DateTime End { get; }
        public int Duration { get; }
        public string Result { get; }
        public string Output { get; }
        public bool IsOutputTruncated { get; }
    }
}
