/*
 * Bundles the profile ID, the context used to load the profile, and the cache that GetUserProfile
 * reads and fills.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Identity;
using Shared.CQS;
using Dorlavex.Master.Models;

namespace Dorlavex.Controllers.API.Users
{
    internal class GetUserProfileQuery : IQuery<Profile>
    {
        internal ProfileCache ProfileCache { get; set; }

        internal IProfileContext Profiles { get; set; }

        internal int UserProfileID { get; set; }
    }
}
