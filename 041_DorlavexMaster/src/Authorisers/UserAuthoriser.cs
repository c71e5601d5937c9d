/*
 * Authorises user administration, profile assignment and password changes for the current
 * requestor. Administering another user is allowed by super-user status, by
 * Administration_AllUsers, or by a matching group, territory or team permission. Assigning a
 * profile is checked against RestrictedSettings, each of which a requestor may grant only if they
 * hold it. The void methods throw NotAuthorisedException, while the Can methods return bools for
 * callers to act on. Password-change rules also read the target user's record, system settings and
 * IsCloudy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Users;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Repositories;
using Dorlavex.SharedModels;
using Shared.App;
using Shared.Exceptions;

namespace Dorlavex.Master.Authorisers
{
    internal class UserAuthoriser : BaseAuthoriser, IUserAuthoriser
    {
        /// <summary>
        /// Profile settings whose grant is guarded in CurrentUserCanAssignProfileSettings;
        /// GetRestrictedProfileSettings exposes them as a list.
        /// </summary>
        internal static readonly ISet<string> RestrictedSettings = new HashSet<string>
            {
                "Administration",
                "Administration_Configuration",
                "Administration_Integrations",
                "Administration_Dashboards",
                "Administration_Databases",
                "Administration_Favourites",
                "Administration_FavouritesTesting",
                "Administration_Folders",
                "Administration_Logs",
                "Administration_LogsAudit",
                "Administration_CustomPeriodTypes",
                "Administration_DorlavexCRM",
                "Administration_Profiles",
                "Administration_Settings",
                "Administration_Solutions",
                "Administration_Sync",
                "Administration_SyncViews",
                "Administration_AllowPrivilegeEscalationViaProfiles",
                "Administration_AllUsers",
                "Administration_UsersDatabaseAccess",
                "Administration_UsersInSameGroup",
                "Administration_UsersProfiles",
                "Administration_UsersInSameTeam",
                "Administration_UsersInSameTerritory",
                "Administration_WorkingDays",
                "FinancialStatements_AccessRestrictedTransactions"
            };

        private IUnauthenticatedUserContext UnauthenticatedUserContext { get; }
        private IProfileSettingContext ProfileSettingContext { get; }
        private IFeatureFlagRepository FeatureFlagRepository { get; }
        private ISystemSettingRepository SystemSettingRepository { get; }
        private IBaseSettingContext BaseSettingContext { get; }
        private IIsCloudy IsCloudy { get; }

        public UserAuthoriser(Lazy<IAuthorisationRequestor> applicationUser,
            IUnauthenticatedUserContext unauthenticatedUserContext,
            IProfileSettingContext profileSettingContext,
            IFeatureFlagRepository featureFlagRepository,
            ISystemSettingRepository systemSettingRepository,
            IBaseSettingContext baseSettingContext,
            IIsCloudy isCloudy) : base(applicationUser)
        {
            UnauthenticatedUserContext = unauthenticatedUserContext;
            ProfileSettingContext = profileSettingContext;
            FeatureFlagRepository = featureFlagRepository;
            SystemSettingRepository = systemSettingRepository;
            BaseSettingContext = baseSettingContext;
            IsCloudy = isCloudy;
        }

        /// <summary>
        /// Passes if the requestor can administer at least some users in any scope, without naming
        /// a target user.
        /// </summary>
        public void AuthoriseCanAdministerSomeUsers()
        {
            if (ApplicationUser.IsSuperUser())
                return;

            // Any one of the four user-administration scopes is enough.
            if (ApplicationUser.IsAuthorised("Administration_AllUsers")
                || ApplicationUser.IsAuthorised("Administration_UsersInSameGroup")
                || ApplicationUser.IsAuthorised("Administration_UsersInSameTerritory")
                || ApplicationUser.IsAuthorised("Administration_UsersInSameTeam"))
                return;

            throw new NotAuthorisedException();
        }

        public void AuthoriseCanAdministerUser(UserId userId)
        {
            if (!CurrentUserCanAdministerUser(userId))
                throw new NotAuthorisedException();
        }

        public void AuthoriseCanAdministerUserOrIsCurrentUser(UserId userId)
        {
            // A requestor acting on their own ID passes without the target user being loaded.
            if (ApplicationUser.ID != userId && !CurrentUserCanAdministerUser(userId))
            {
                throw new NotAuthorisedException();
            }
        }

        /// <summary>
        /// The target is loaded only after the two global checks fail. Each scoped check needs the
        /// requestor's own value to be non-blank, so two users with empty groups never match.
        /// Example: both users in group Sales, with Administration_UsersInSameGroup held, gives
        /// true; if the requestor's group is blank, the check moves on to territory.
        /// </summary>
        public bool CurrentUserCanAdministerUser(UserId userId)
        {
            if (ApplicationUser.IsSuperUser())
                return true;

            if (ApplicationUser.IsAuthorised("Administration_AllUsers"))
                return true;

            var otherUser = UnauthenticatedUserContext.GetEntityById(userId);

            if (ApplicationUser.IsAuthorised("Administration_UsersInSameGroup")
                && !string.IsNullOrWhiteSpace(ApplicationUser.GroupName)
                && ApplicationUser.GroupName == otherUser.GroupName)
                return true;

            if (ApplicationUser.IsAuthorised("Administration_UsersInSameTerritory")
                && !string.IsNullOrWhiteSpace(ApplicationUser.Territory)
                && ApplicationUser.Territory == otherUser.Territory)
                return true;

            if (ApplicationUser.IsAuthorised("Administration_UsersInSameTeam")
                && !string.IsNullOrWhiteSpace(ApplicationUser.Team)
                && ApplicationUser.Team == otherUser.Team)
                return true;

            return false;
        }

        public bool CurrentUserCanAssignProfile(int profileIdToAssign)
        {
            // The profile's settings are keyed by name, so duplicate names would make ToDictionary
            // throw.
            var profileSettings = ProfileSettingContext.GetAllForProfile(profileIdToAssign)
                .ToDictionary(psc => psc.Name, psc => psc.Value);

            return CurrentUserCanAssignProfileSettings(profileSettings);
        }

        /// <summary>
        /// The feature flag, privileged status and the escalation setting each allow everything.
        /// Otherwise only settings being set to true and listed as restricted are checked, and the
        /// requestor must hold each one. Example: {Administration_Logs: true, Administration_Sync:
        /// false, Foo: true} checks only Administration_Logs. With nothing to check, All returns
        /// true.
        /// </summary>
        public bool CurrentUserCanAssignProfileSettings(IDictionary<string, bool> settings)
        {
            if (FeatureFlagRepository.DisableEnhancedProfileSecurity)
            {
                return true;
            }

            if (ApplicationUser.IsPrivilegedUser())
            {
                return true;
            }

            if (ApplicationUser.HasProfileSetting("Administration_AllowPrivilegeEscalationViaProfiles"))
            {
                return true;
            }

            var restrictedSettingsBeingSet = settings
                .Where(s => s.Value && RestrictedSettings.Contains(s.Key))
                .Select(s => s.Key)
                .ToList();

            var userHasAccessToAll = restrictedSettingsBeingSet.All(ApplicationUser.HasProfileSetting);

            return userHasAccessToAll;
        }

        public bool UserCanChangeTheirOwnPassword(UserId userId)
        {
            // The checks run in order and the first match decides, so a Partner licence always
            // refuses.
            var user = UnauthenticatedUserContext.GetByID(userId.Value);

            if (user.DorlavexLicence == "Partner")
            {
                return false;
            }

            // The built-in dorlavex account is matched case-insensitively, ignoring surrounding
            // spaces. It is blocked only when not running in the cloud.
            if (!IsCloudy.Is && user.Username.Trim().ToLower() == "dorlavex")
            {
                return false;
            }

            // The LDAP and SSO refusals come before the administrator test, so they also apply to
            // administrators.
            if (user.IsLDAPAuthenticated && SystemSettingRepository.IsLDAPConfigured)
            {
                return false;
            }

            if (SystemSettingRepository.Enhanced_Saml_Security && user.IsSSOAuthenticated)
            {
                return false;
            }

            // Administrators pass even when PasswordChangePrevention is on.
            if (user.IsAdministrator)
            {
                return true;
            }

            if (SystemSettingRepository.PasswordChangePrevention)
            {
                return false;
            }
            
            return true;
        }

        public IList<string> GetRestrictedProfileSettings()
        {
            // Returns a new list on each call. Its order is the HashSet's enumeration order, which
            // is not defined.
            return RestrictedSettings.ToList();
        }
    }
}
