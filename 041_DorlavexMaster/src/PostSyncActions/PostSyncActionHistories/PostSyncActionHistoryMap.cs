/*
 * Copies a history model's SQL, user, comment and time onto its EFSyncScriptHistory row;
 * Result.Try turns any exception from the casts or setters into a failed Result.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Master.PostSyncActions.PostSyncActionHistories
{
    /// <summary>
    /// Writes a post-sync action history model onto its stored record.
    /// </summary>
    public static class PostSyncActionHistoryMap
    {
        public static Result UpdateDTO(this PostSyncActionHistory history, EFSyncScriptHistory dto)
        {
            return Result.Try(() =>
            {
                // A throw midway leaves the fields set before it already written on dto.
                dto.SQL = (string)history.Sql;
                dto.Username = (string)history.Username;
                dto.UserID = (int)history.UserId;
                dto.Comment = history.Comment;
                dto.ModifiedOn = history.ModifiedOn;
            });
        }
    }
}
