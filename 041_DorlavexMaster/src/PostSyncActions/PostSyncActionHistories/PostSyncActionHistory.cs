/*
 * Holds the read-only record of one post-sync action history entry, and the table that pairs
 * camelCase model property keys with the matching entity property names.
 */
using System;
using System.Collections.Generic;
using Dorlavex.ETL.PostSyncActions;
using Shared.ContextHelpers;

namespace Dorlavex.Master.PostSyncActions.PostSyncActionHistories
{
    public class PostSyncActionHistoriesMapModelToEntitiesProvider : IPostSyncActionHistoriesMapModelToEntitiesProvider
    {
        /// <summary>
        /// Expression-bodied, so every read builds and returns a new dictionary; changes made by a
        /// caller never reach later reads.
        /// </summary>
        public Dictionary<string, string> ModelToEntityPropertiesMap => new()
        {
            {"id", "ID"},
            {"sql", "SQL"},
            {"username", "Username"},
            {"comment", "Comment"},
            {"modifiedOn", "ModifiedOn"}
        };
    }

    /// <summary>
    /// All values are set once in the constructor and exposed through getters only.
    /// </summary>
    public class PostSyncActionHistory
    {
        public PostSyncActionHistory(PostSyncActionHistoryId id, PostSyncActionSql sql, AuthorisationUsername username, AuthorisationUserId userId,
            string comment, DateTime modifiedOn)
        {
            Id = id;
            Sql = sql;
            Username = username;
            UserId = userId;
            Comment = comment;
            ModifiedOn = modifiedOn;
        }

		public PostSyncActionHistoryId Id { get; }

		public PostSyncActionSql Sql { get; }
		public AuthorisationUsername Username { get; }

		public AuthorisationUserId UserId { get; }

		public string Comment { get; }

		public DateTime ModifiedOn { get; }
    }
}
