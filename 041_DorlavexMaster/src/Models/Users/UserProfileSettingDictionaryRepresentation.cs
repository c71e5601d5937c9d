#nullable enable
using Newtonsoft.Json;
using Dorlavex.Master.Entities;
using System.Collections.Generic;

using UserEntity = Dorlavex.Master.Entities.EFUser;

namespace Dorlavex.Master.Models.Users
{
    public class UserProfileSettingDictionaryRepresentation
    {
        public UserProfileSettingDictionaryRepresentation(IUserIdentifier userIdentifier, Helpers.LicenceRequestValidation.ILicencedUser userLicense, IDictionary<string, bool> baseUserProfileSettingsDictionary)
        {
            // The dictionary is copied so that adding transient settings leaves the caller's
            // dictionary unchanged.
            Dictionary<string, bool> enabledUserProfileSettings = new Dictionary<string, bool>(baseUserProfileSettingsDictionary);
            AddTransientProfileSettings(userIdentifier, userLicense, enabledUserProfileSettings);
            UserProfileSettings = enabledUserProfileSettings;
        }

        public IDictionary<string, bool> UserProfileSettings { get; }

        private void AddTransientProfileSettings(IUserIdentifier userIdentifier, Helpers.LicenceRequestValidation.ILicencedUser userLicense, IDictionary<string, bool> currentUserProfileSettings)
        {

            var isPrivilegedUser = IsPrivilegedUser.Check(userIdentifier, userLicense);
            //Settings set only for super users are present for privileged users even if they are not set in the database
            //Non-privileged users will have the setting set to false as the setting is not meant for them
            foreach (string superUserOnlySetting in AuthorisationRequestor.SuperUserOnlySettings)
            {
                // Existing values are overwritten, so a stored true for a non-privileged user
                // becomes false.
                currentUserProfileSettings[superUserOnlySetting] = isPrivilegedUser;
            }
            foreach (string superUserSetting in AuthorisationRequestor.SuperUserSettingsAlwaysSet)
            {
                // A missing key counts as false, so the indexer never throws.
                bool currentSetting = currentUserProfileSettings.ContainsKey(superUserSetting) ? currentUserProfileSettings[superUserSetting] : false;
                //Must be true for superuser, and could have been false or unset for partner
                currentUserProfileSettings[superUserSetting] = isPrivilegedUser || currentSetting;
            }
        }
    }
}
