/*
 * Authorises reading, writing and deleting settings for the current requestor. Each method returns
 * or throws NotAuthorisedException. The profile-setting context is used only for one named global
 * setting in AuthoriseReadGlobal.
 */
using System;
using System.Web;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.Exceptions;

namespace Dorlavex.Master.Authorisers
{
    internal class SettingsAuthoriser : BaseAuthoriser, ISettingsAuthoriser
    {
        private IProfileSettingContext ProfileSettingContext { get; }
        public SettingsAuthoriser(Lazy<IAuthorisationRequestor> lazyAuthorisationUser, IProfileSettingContext profileSettingContext)
            : base(lazyAuthorisationUser)
        {
            ProfileSettingContext = profileSettingContext;
        }

        /// <summary>
        /// Stricter than AuthoriseWriteGlobal: both Administration_Configuration and
        /// Administration_Settings are required, and super-user status gives no bypass.
        /// </summary>
        public void Authorise()
        {
            if (!ApplicationUser.IsAuthorised("Administration_Configuration"))
                throw new NotAuthorisedException();

            AuthoriseUserHasSettingsProfile();
        }

        public void AuthoriseUserHasSettingsProfile()
        {
            if (!ApplicationUser.IsAuthorised("Administration_Settings"))
                throw new NotAuthorisedException();
        }

        /// <summary>
        /// Any one of super-user status, Administration_Configuration or Administration_Settings is
        /// enough.
        /// </summary>
        public void AuthoriseWriteGlobal()
        {
            if (ApplicationUser.IsSuperUser())
                return;

            if (ApplicationUser.IsAuthorised("Administration_Configuration"))
                return;

            if (ApplicationUser.IsAuthorised("Administration_Settings"))
                return;

            throw new NotAuthorisedException();
        }

        public void AuthoriseReadGlobal(string settingName = null)
        {
            if (!string.IsNullOrWhiteSpace(settingName))
            {
                // This one setting can also be read by users whose own profile has
                // Administration_DorlavexCRM set to true. If that value is false, the code falls
                // through to the normal checks.
                if (settingName == "DorlavexCRM:OverwriteExistingValues")
                {
                    // The name match is exact and case-sensitive, and the flag is looked up for
                    // the requestor's own profile ID. A blank or null settingName skips this
                    // special case entirely.
                    Boolean isOverrideCRMValTrue = ProfileSettingContext.FindByNameForProfile(ApplicationUser.ProfileID.Value, "Administration_DorlavexCRM").Value;
                    if (isOverrideCRMValTrue)
                    {
                        return;

                    }
                   
                }
            }
            // These are the same three grounds that allow writing.
            if (ApplicationUser.IsSuperUser())
                return;

            if (ApplicationUser.IsAuthorised("Administration_Configuration"))
                return;

            if (ApplicationUser.IsAuthorised("Administration_Settings"))
                return;

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Only super users may delete settings.
        /// </summary>
        public void AuthoriseDelete()
        {
            if (ApplicationUser.IsSuperUser())
                return;

            throw new NotAuthorisedException();
        }
    }
}
