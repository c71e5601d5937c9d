/*
 * Carries the user's integer ID and an optional database type filter; a null Type keeps every
 * database.
 */
using Dorlavex.Models.API;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.Controllers.API.Users
{
    internal class ListUserDatabaseMetadataQuery : IQuery<IEnumerable<ApiUserDatabaseMetadata>>
    {
        public ApiUserDatabaseType? Type { get; set; }
        public int UserId { get; set; }
    }
}
