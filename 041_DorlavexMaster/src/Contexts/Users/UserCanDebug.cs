/*
 * Allows debugging when the current user's "debug" setting is true or the requester is a
 * superuser.
 */
using Dorlavex.SharedModels;
using Dorlavex.Master.Settings;

namespace Dorlavex.Master.Contexts.Users
{
    public class UserCanDebug
    {
        public UserCanDebug(IAuthorisationRequestor authorisationRequestor, ISettingValueRepository userSettingRepository)
        {
            AuthorisationRequestor = authorisationRequestor;
            UserSettingRepository = userSettingRepository;
        }

        public IAuthorisationRequestor AuthorisationRequestor { get; }
        public ISettingValueRepository UserSettingRepository { get; }

        public bool CanDebug()
        {
            bool isAuthorised = false;
            // When the setting is not present, the default for bool is used, which is false, so
            // access then depends on superuser status alone.
            var userCanDebug = UserSettingRepository.GetCurrentUserSettingValueOrDefault<bool>("debug");
            if (userCanDebug || AuthorisationRequestor.IsSuperUser())
            {
                isAuthorised = true;
            }

            return isAuthorised;
        }
    }
}
