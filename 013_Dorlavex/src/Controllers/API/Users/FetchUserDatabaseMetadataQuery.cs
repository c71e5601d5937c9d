/*
 * Carries the user and database identifiers that FetchUserDatabaseMetadata uses to find the
 * user-database link.
 */
using Dorlavex.Identity;
using Shared.CQS;
using Dorlavex.Models.API;

namespace Dorlavex.Controllers.API.Users
{
    internal class FetchUserDatabaseMetadataQuery : IQuery<ApiUserDatabaseMetadata>
    {
        public UserId UserId { get; set; }
        public DatabaseId DatabaseId { get; set; }
    }
}
