/*
 * Carries everything the user administration page needs in a single object. That covers the user
 * being edited and their global identifier, the remaining licence counts for each licence type,
 * and feature switches for CRM, Rebates, SAML and SSO sync warnings. It also holds the flags for
 * which parts of the user the current administrator may change, and the profile list with its
 * restriction data. The class only holds values.
 */
using Dorlavex.Identity;
using Dorlavex.Models.Master;
using System.Collections.Generic;

namespace Dorlavex.Areas.Administration.ViewModels
{
    public class UserAdministrationViewModel
    {
        public User User { get; set; }

        public GlobalIdentifier GlobalUserId { get; set; }

        public int AvailableFullLicences { get; set; }

        public int AvailableViewerLicences { get; set; }

        public int AvailableCRMLicences { get; set; }

        public int AvailableRebatesLicences { get; set; }

        public bool IsCRMRestrictionAvailable { get; set; }

        public bool ShowPartnerLicenceType { get; set; }

        public bool IsCRMEnabled { get; set; }

        public bool IsRebatesEnabled { get; set; }

        public bool CanAdministerProfiles { get; set; }

        public bool CanAdministerUsersDatabaseAccess { get; set; }

        public bool CanAdministerFavourites { get; set; }

        public bool CanAdministerDashboards { get; set; }

        public bool CanAdministerAllUsers { get; set; }

        public bool CanAdministerUsersProfiles { get; set; }

        /// <summary>
        /// Because this is a set, each restricted profile name is held once and can be checked by
        /// name without scanning the Profiles list.
        /// </summary>
        public ISet<string> RestrictedProfileNames { get; set; }

        public IList<Profile> Profiles { get; set; }
        
        public string RestrictedProfileSettingsJSON { get; set; }

        public bool ShowSSOSyncWarnings { get; set; }

        public string IDPDisplayName { get; set; }

        public bool AllowResetPassword { get; set; }

        public bool SAMLEnabled { get; set; }
    }
}
