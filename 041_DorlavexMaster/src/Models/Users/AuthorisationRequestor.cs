using Dorlavex.Identity;

using Shared.Exceptions;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Models.Users
{
    /// <summary>
    /// Provides access to simple authorisation evaluation in the context of the requesting user
    /// </summary>
    class AuthorisationRequestor : Dorlavex.SharedModels.IAuthorisationRequestor
    {
        public AuthorisationRequestor(Entities.IAuthorisationUserProvider currentUserProvider, Helpers.ProfileSettings.ILicenceRestrictedProfileSettingProvider licenceRestrictedProfileSettingProvider)
        {
            UserEntityProvider = currentUserProvider;
            ProfileSettingTransformer = licenceRestrictedProfileSettingProvider;
        }

        #region IUserIdentifier implementation
        public int ID => UserEntityProvider.AuthorisationUser.ID;
        public string Username => UserEntityProvider.AuthorisationUser.Username;

        public int? ProfileID => UserEntityProvider.AuthorisationUser.ProfileID;

        public string GroupName => UserEntityProvider.AuthorisationUser.GroupName;

        public string Territory => UserEntityProvider.AuthorisationUser.Territory;

        public string Team => UserEntityProvider.AuthorisationUser.Team;

        public string DorlavexLicence => UserEntityProvider.AuthorisationUser.DorlavexLicence;
        #endregion

        private Helpers.ProfileSettings.ILicenceRestrictedProfileSettingProvider ProfileSettingTransformer { get; }
        private Entities.IAuthorisationUserProvider UserEntityProvider { get; }

        /// <summary>
        /// A set of profile settings that are transient (IE not set in EFUser), and only set for super users (currently a GUI thing)
        /// </summary>
        internal static readonly ISet<string> SuperUserOnlySettings = new HashSet<string>()
        {
            "Administration_FavouritesTesting",
            "Administration_LogsAudit",
            "Administration_Settings",
            "Administration_Solutions",
            "Administration_SyncViews",
        };

        /// <summary>
        /// A set of profile settings that are not required for partners (super users) but will always be set
        /// </summary>
        internal static readonly ISet<string> SuperUserSettingsAlwaysSet = new HashSet<string>() 
        { 
            "Administration_AllowPrivilegeEscalationViaProfiles" 
        };


        /// <summary>
        /// Determines whether a given <see cref="Dorlavex.Master.Entities.IAuthorisationUser"/> is authorised to perform an action in the context of a given <see cref="Dorlavex.Master.Entities.IAuthorisationUser"/>
        /// </summary>
        /// <param name="profileSetting">Profile settings strings should be one of the constants in <see cref="Dorlavex.Constants.ProfileSettings"/>. Setting required events are usually needed in the frontend (where it can read them) as well, so don't remove them without understanding what they do.</param>
        /// <returns>Whether the action is authorised</returns>
        public bool IsAuthorised(string profileSetting)
        {

            // Privileged means the super user or a user holding a Partner licence; anonymous users
            // never are.
            var returnNull = Dorlavex.Master.Models.Users.IsPrivilegedUser.Check(UserEntityProvider.AuthorisationUser);

            // Super-user-only settings are never read from the profile, so privilege alone decides
            // them and the licence transformer is skipped.
            if (IsTransientProfileSetting(profileSetting))
            {
                return returnNull;
            }
            // For privileged users this setting is always granted; everyone else falls through to
            // the normal profile check below.
            if (IsProfileSettingAlwaysSetForSuperUser(profileSetting))
            {
                if (returnNull) return true;
            }

            // The super user passes every other setting before the licence transformer runs, so
            // the transformer can still turn the outcome off.
            var defaultOutcome = IsSuperUser() || HasProfileSetting(profileSetting);
            // The transformer gets the computed outcome as its default, so the licence has the
            // final say for every setting not handled above.
            return ProfileSettingTransformer.GetTransformedValue(UserEntityProvider.AuthorisationUser, profileSetting, defaultOutcome);
        }

        /// <summary>
        /// Determines whether a given <see cref="Dorlavex.Master.Entities.IAuthorisationUser"/> can administer a given area:
        /// super users always can, otherwise the user must be an administrator with the setting for the area's subsection
        /// </summary>
        /// <param name="administrationArea">The administration subsection name, without the "Administration_" prefix. Adding them is not required for partners, but must be done for clients on pages that need to be secured</param>
        public bool CanAdminister(string administrationArea)
        {
            // The super user bypasses both the administrator check and the per-area setting.
            if (IsSuperUser()) return true;
            if (!IsAdministrator()) return false;

            // Callers pass only the subsection, for example "Users" becomes
            // "Administration_Users".
            administrationArea = "Administration_" + administrationArea;
            // This goes through HasProfileSetting, so the licence transformer can still deny the
            // area.
            return HasProfileSetting(administrationArea);
        }


        /// <summary>
        /// Throws a <see cref="Shared.Exceptions.NotAuthorisedException"/> if the current user is not authorized
        /// </summary>
        public void Authorise(string profileSetting)
        {
            if (!IsAuthorised(profileSetting))
                throw new NotAuthorisedException();
        }

        /// <summary>
        /// Is a user privileged? Note that this is done on a per-request basis. Use for special permissions.<br/>
        /// If the user is super, they are privileged. If the user is a Partner, they are privileged. Otherwise they are not.
        /// </summary>
        public bool IsPrivilegedUser()
        {
            return Dorlavex.Master.Models.Users.IsPrivilegedUser.Check(UserEntityProvider.AuthorisationUser);
        }

        /// <summary>
        /// Is the user a super user? Presently, the super user is indicated by the username "dorlavex"<br/>
        /// </summary>
        public bool IsSuperUser()
        {
            // Only the username is compared, after lowercasing and trimming; anonymous users are
            // always rejected.
            return IsDorlavexSuperUser.Check((IUserIdentifier)UserEntityProvider.AuthorisationUser);
        }

        /// <summary>
        /// throws an exception if the request is not from a privileged user <br/>
        /// <see cref="IsPrivilegedUser"/>
        /// </summary>
        public void AuthorisePrivilegedUser()
        {
            if (!this.IsPrivilegedUser())
            {
                throw new NotAuthorisedException();
            }
        }

        /// <summary>
        /// throws an exception if the request is not from a super user <br/>
        /// <see cref="IsSuperUser"/>
        /// </summary>
        public void AuthoriseSuperuser()
        {
            if (!this.IsSuperUser())
            {
                throw new NotAuthorisedException();
            }
        }




        /// <summary>
        /// Filled on first read and kept for the lifetime of this instance, so later profile
        /// changes are not seen by it.
        /// </summary>
        List<Dorlavex.Master.Entities.ProfileSetting> _cachedProfileSettings { get; set; }

        /// <summary>
        /// Gets the profile setting that are explicitly enabled for this user
        /// </summary>
        List<Dorlavex.Master.Entities.ProfileSetting> CachedProfileSettings
        {
            get
            {
                if (_cachedProfileSettings == null)
                {
                    // A user without a profile gets an empty list, so every profile setting check
                    // is false before transformation.
                    _cachedProfileSettings = UserEntityProvider.AuthorisationUser.Profile?.ProfileSettings.ToList() ?? new List<Entities.ProfileSetting>();
                }
                return _cachedProfileSettings;
            }
        }

        public bool HasProfileSetting(string profileSetting)
        {
            // Names are compared case-insensitively and the setting must also have Value true; a
            // null name matches nothing.
            return ProfileSettingTransformer.GetTransformedValue(UserEntityProvider.AuthorisationUser, profileSetting, CachedProfileSettings.Any(s => s.Name.ToLower() == profileSetting?.ToLower() && s.Value));
        }
        public bool IsAdministrator()
        {
            return HasProfileSetting("Administration");
        }
        /// <summary>
        /// Only exact, case-sensitive matches against SuperUserOnlySettings count as transient.
        /// </summary>
        public bool IsTransientProfileSetting(string profileSetting)
        {
            return SuperUserOnlySettings.Contains(profileSetting);
        }
        public bool IsProfileSettingAlwaysSetForSuperUser(string profileSetting)
        {
            return SuperUserSettingsAlwaysSet.Contains(profileSetting);
        }
    }
    /// <summary>
    /// The name check is "dorlavex" after ToLower and Trim, so " Dorlavex " also matches.
    /// </summary>
    static class IsDorlavexSuperUser
    {
        internal static bool Check(IUserIdentifier userIdentifier)
        {
            // Anonymous users are rejected before their Username is read.
            if (userIdentifier is Entities.AnonymousAuthorisationUser)
            {
                return false;
            }
            return userIdentifier.Username.ToLower().Trim() == "dorlavex";
        }

        internal static bool Check(Entities.EFUser userEntity)
        {
            return Check((IUserIdentifier)userEntity);
        }
    }
}
