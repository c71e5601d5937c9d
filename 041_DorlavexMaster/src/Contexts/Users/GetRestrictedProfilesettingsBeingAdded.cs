/*
 * Finds the restricted profile settings that a new settings map switches on but the existing map
 * did not.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Authorisers;

namespace Dorlavex.Master.Contexts.Users
{
    public static class GetRestrictedProfileSettingsBeingAdded
    {
        public static ISet<string> ForDictionaries(
            IDictionary<string, bool> existingSettings,
            IDictionary<string, bool> newSettings)
        {
            // A key is kept when it is true in newSettings, is in RestrictedSettings, and is
            // missing or false in existingSettings; e.g. existing {A:true}, new {A:true, B:true}
            // gives {B}.
            return new HashSet<string>(newSettings
                .Where(profileSettingEntry => profileSettingEntry.Value && UserAuthoriser.RestrictedSettings.Contains(profileSettingEntry.Key))
                .Select(profileSettingEntry => profileSettingEntry.Key)
                .Where(restrictedSettingsInNewSetting => existingSettings.ContainsKey(restrictedSettingsInNewSetting) ? !existingSettings[restrictedSettingsInNewSetting] : true));
        }
    }
}
