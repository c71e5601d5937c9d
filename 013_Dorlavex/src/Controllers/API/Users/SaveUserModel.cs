/*
 * Request body for saving a user, read by MapModelToUserEntity and UpdateUserProfile. Folders and
 * Exports default to empty lists, so a body without them clears the user's folders and exports
 * instead of failing. Settings has no default and is null when omitted.
 */
using Newtonsoft.Json;
using Dorlavex.Identity;
using Dorlavex.Master.Helpers.LicenceRequestValidation;
using System.Collections.Generic;

namespace Dorlavex.Controllers.API.Users
{
    public class SaveUserModel : ILicencedUser
    {
        public SaveUserModel()
        {
            Folders = new List<int>();
            Exports = new List<int>();
        }

        public bool AutogeneratePassword { get; set; }
        public string ConfirmPassword { get; set; }
        public bool CRMLicence { get; set; }
        public string CRMRestriction { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public bool EmailDetails { get; set; }
        public List<int> Exports { get; set; }
        public List<int> Folders { get; set; }
        public bool ForceChange { get; set; }
        public string GroupName { get; set; }
        public int? HomeDashboardID { get; set; }
        public bool IsLDAPAuthenticated { get; set; }
        public bool IsSSOAuthenticated { get; set; }
        public bool IsLocked { get; set; }
        public bool IsTemplate { get; set; }
        public string Language { get; set; }
        public bool Logging { get; set; }
        public string Mobile { get; set; }
        public string NewPassword { get; set; }
        /// <summary>
        /// Compared as a string; UpdateUserProfile treats the exact value "Viewer" specially.
        /// </summary>
        public string DorlavexLicence { get; set; }
        public string Phone { get; set; }
        public int? ProfileID { get; set; }
        public bool RebatesLicence { get; set; }
        public bool ShowSplash { get; set; }
        public string Team { get; set; }
        public string Territory { get; set; }
        public string Timezone { get; set; }

        /// <summary>
        /// JSON reading and writing of this integer goes through GlobalIdentifierConverter typed by
        /// UserId.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int UserID { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// When no profile ID is given, these entries become per-user profile settings in
        /// UpdateUserProfile.
        /// </summary>
        public Dictionary<string, bool> Settings { get; set; }
    }
}
