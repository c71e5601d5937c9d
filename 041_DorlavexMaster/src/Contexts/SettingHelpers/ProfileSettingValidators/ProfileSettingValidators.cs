using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Contexts.SettingHelpers.ProfileSettingValidators
{
    /// <summary>
    /// Validates administer settings.
    /// </summary>
    public class AdminSettingValidator
    {
        /// <summary>
        /// Determines if the setting is an administer setting; setting names start with Administration_.
        /// </summary>
        /// <param name="settingName">name of the setting</param>
        public static bool IsAdminSetting(string settingName)
        {
            // Matches the prefix ignoring case, so "administration_X" is also an admin setting. A
            // null name throws.
            return settingName.StartsWith("Administration_", System.StringComparison.InvariantCultureIgnoreCase);
        }
    }

    /// <summary>
    /// Some settings need to be overridden by Module status; For example, CRM needs to be visible,
    /// and re-configurable, but when the CRM Module is off, we want the client to see it as off.
    /// </summary>
    public class ModuleValidator
    {
        /// <summary>
        /// Determine if a setting should have it's value overriden by module status
        /// </summary>
        public static bool OverrideSetting(bool isCRMEnabled, bool isRebatesEnabled, string settingName)
        {
            // Names match case-sensitively and must stay in this list for the CRM module switch to
            // hide them.
            var crmSettings = new List<string>()
            {
                "DorlavexCRM",
                "CRM_CreateAccount",
                "CRM_CreateCampaign",
                "CRM_DeleteAccount",
                "Administration_DorlavexCRM",

            };

            // CRM settings are overridden only when CRM is off, and "DorlavexRebates" only when
            // rebates are off; any other name is never overridden.
            return (!isCRMEnabled && crmSettings.Contains(settingName)) || (!isRebatesEnabled && settingName == "DorlavexRebates");
        }
    }

    /// <summary>
    /// Validates user access to a setting
    /// </summary>
    public class UserValidator
    {
        /// <summary>
        /// Determines if a user can administer a setting. In most cases, super users and administrators can administer
        /// a setting. The exception is for settings that are limited to administer settings. For these setttings
        /// specific publisher access is needed.
        /// </summary>
        /// <param name="isSuperUser">true if the current user is a super user</param>
        /// <param name="isAdministrator">true if the current user is an administer user</param>
        /// <param name="isAuthorisedToModifySetting">true of the current user has specific permission to administer the setting; specifically
        /// required for admin settings</param>
        /// <param name="settingName">name of the setting seeking to be administered</param>
        /// <returns>true if the current user can administer the setting, false otherwise</returns>
        public static bool CanAdministerSetting(bool isSuperUser, bool isAdministrator, bool isAuthorisedToModifySetting, string settingName)
        {
            // Users who are neither super users nor administrators never have access, whatever
            // their specific permission.
            var hasAccess = isSuperUser || isAdministrator;

            // Administer setting does need the publisher access
            if (hasAccess && AdminSettingValidator.IsAdminSetting(settingName) && !isAuthorisedToModifySetting)
            {
                hasAccess = false;
            }

            return hasAccess;
        }
    }

}
