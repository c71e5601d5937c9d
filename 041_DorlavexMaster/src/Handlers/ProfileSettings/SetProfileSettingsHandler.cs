/*
 * Saves a batch of profile settings, creating each one that has no stored row for its profile and
 * name and updating the stored value otherwise. SetSettings first forces every admin setting in
 * the batch to false when the batch turns Administration off, then passes each setting to
 * SetSetting. SetSetting requires the Administration_Profiles permission, skips settings the user
 * may not administer, and forces settings for modules the licence context reports as disabled to
 * false. After saving Administration as false, it also clears every stored admin setting of that
 * profile.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.SettingHelpers.ProfileSettingValidators;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.Exceptions;

namespace Dorlavex.Master.Handlers.ProfileSettings
{
    public class SetProfileSettingsHandler : ISetProfileSettingsHandler
    {
        private IProfileSettingContext ProfileSettingContext { get; }
        private ILicenceSettingContext LicenceSettingContext { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }

        public SetProfileSettingsHandler(IProfileSettingContext profileSettingContext, ILicenceSettingContext licenceSettingContext, IAuthorisationRequestor authorisationRequestor)
        {
            ProfileSettingContext = profileSettingContext;
            LicenceSettingContext = licenceSettingContext;
            AuthorisationRequestor = authorisationRequestor;
        }

        public void SetSettings(IEnumerable<ProfileSetting> profileSettings)
        {

            // Clearing admin settings up front means a batch that disables Administration cannot
            // also enable one of its admin settings, whatever order the entries come in.
            if (profileSettings.Any(ps => ps.Name == "Administration" && !ps.Value))
            {
                foreach (var ps in profileSettings.Where(ps =>
                             AdminSettingValidator.IsAdminSetting(ps.Name)))
                {
                    ps.Value = false;
                }
            }

            foreach (var profileSetting in profileSettings)
            {
                SetSetting(profileSetting);
            }
        }

        private void SetSetting(ProfileSetting setting)
        {
            // Checked for each setting, so an unauthorised caller gets NotAuthorisedException on
            // the first entry of any non-empty batch.
            if (!AuthorisationRequestor.IsAuthorised("Administration_Profiles"))
            {
                throw new NotAuthorisedException();
            }

            if (!UserValidator.CanAdministerSetting(
                    AuthorisationRequestor.IsSuperUser(),
                    AuthorisationRequestor.IsAdministrator(),
                    AuthorisationRequestor.IsAuthorised("Administration_Profiles"),
                    setting.Name))
            {
                return; // this user can't administer the setting
            }

            if (ModuleValidator.OverrideSetting(LicenceSettingContext.IsCRMEnabled, LicenceSettingContext.IsRebatesEnabled, setting.Name))
            {
                setting.Value = false;
            }

            // ProfileID must be set; reading Value of a null int? throws
            // InvalidOperationException.
            var existingSetting = ProfileSettingContext.FindByNameForProfile(setting.ProfileID.Value, setting.Name);

            if (existingSetting == null)
            {
                ProfileSettingContext.Create(setting);
            }
            else
            {
                existingSetting.Value = setting.Value;
                ProfileSettingContext.Update(existingSetting);
            }

            if (setting.Name == "Administration" && !setting.Value)
            {
                // This also reaches admin settings stored earlier that are not part of the current
                // batch.
                var allForProfile = ProfileSettingContext.GetAllForProfile(setting.ProfileID.Value);
                var adminSettings = allForProfile.Where(ep => AdminSettingValidator.IsAdminSetting(ep.Name));
                foreach (var adminSetting in adminSettings)
                {
                    adminSetting.Value = false;
                    ProfileSettingContext.Update(adminSetting);
                }
            }
        }
    }
}
