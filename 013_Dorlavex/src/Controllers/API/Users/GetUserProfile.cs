/*
 * Returns a profile by ID. It checks the caller-supplied cache first and stores any profile it
 * loads there, so later queries that share the cache skip the context lookup.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Users
{
    internal class GetUserProfile : IQueryHandler<GetUserProfileQuery, Profile>
    {
        public Profile Handle(GetUserProfileQuery query)
        {
            Profile foundProfile;
            if (query.ProfileCache.Profiles.TryGetValue(query.UserProfileID, out foundProfile))
            {
                return foundProfile;
            }

            var profile = query.Profiles.GetByID(query.UserProfileID);
            query.ProfileCache.Profiles.Add(query.UserProfileID, profile);

            return profile;
        }
    }
}
