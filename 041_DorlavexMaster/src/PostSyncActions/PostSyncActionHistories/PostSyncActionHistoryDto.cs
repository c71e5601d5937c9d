using System;

namespace Dorlavex.Master.PostSyncActions.PostSyncActionHistories
{
    /// <summary>
    /// A saved version of a post-sync action as the history list shows it.
    /// </summary>
    public class PostSyncActionHistoryDto
    {
        public PostSyncActionHistoryDto(int id, string sql, string username, string comment, DateTime modifiedOn, bool isLatest)
        {
            Id = id;
            Sql = sql;
            Username = username;
            Comment = comment;
            ModifiedOn = modifiedOn;
            IsLatest = isLatest;
        }

        public int Id { get; }
        public string Sql { get; }
        public string Username { get; }
        public string Comment { get; }
        public DateTime ModifiedOn { get; }
        public bool IsLatest { get; }
    }
}
