/*
 * Drives AdministerPermission with a requestor whose ID and privilege come from each case, and
 * with a settings repository that records every user ID it is asked about. The recorded lookups
 * show the order of the checks. A zero ID or a privileged user settles the answer without reading
 * the setting; only an ordinary user with a nonzero ID causes a single lookup of
 * CanAdministerConnectors.
 */
using System.Collections.Generic;
using Dorlavex.Identity;
using Dorlavex.Master.Connectors.Permissions;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Values;
using Dorlavex.SharedModels;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// Who may administer connectors: nobody without a user ID, every privileged user, and otherwise
    /// only a user whose CanAdministerConnectors setting is on.
    /// </summary>
    public class ConnectorPermissionTests
    {
        /// <summary>
        /// Only ID and IsPrivilegedUser vary by case; every other member returns a fixed false,
        /// null or "user", so the outcome rests on those two.
        /// </summary>
        private class Requestor : IAuthorisationRequestor
        {
            public int ID { get; set; }
            public bool Privileged { get; set; }
            public string Username => "user";
            public int? ProfileID => null;
            public string GroupName => null;
            public string Territory => null;
            public string Team => null;
            public string DorlavexLicence => null;
            public bool HasProfileSetting(string profileSetting) => false;
            public bool IsAuthorised(string profileSetting) => false;
            public bool IsPrivilegedUser() => Privileged;
            public bool IsSuperUser() => false;
            public bool IsAdministrator() => false;
            public void Authorise(string profileSetting) { }
            public void AuthorisePrivilegedUser() { }
            public void AuthoriseSuperuser() { }
            public bool CanAdminister(string administrationArea) => false;
        }

        /// <summary>
        /// An in-memory setting store keyed by user ID and setting name, which also logs the ID of
        /// every read.
        /// </summary>
        private class UserSettings : IUserSettingRepository
        {
            public Dictionary<(int, string), bool> Values { get; } = new Dictionary<(int, string), bool>();
            public List<int> Asked { get; } = new List<int>();

            public bool GetBooleanSettingValue(AdministrableUserId userID, string settingName)
            {
                // The ID is recorded before the lookup, so a read of a key that was never stored
                // still counts as asked.
                Asked.Add(userID.Value);
                // A missing key reads as false, the same as a setting stored off.
                return Values.TryGetValue((userID.Value, settingName), out var v) && v;
            }

            public IEnumerable<Setting> GetAllSettingsForUser(AdministrableUserId userID) => throw new System.NotSupportedException();
            public void CloneForUser(AdministrableUserId fromUserID, UserId toUserID) => throw new System.NotSupportedException();
        }

        [Theory]
        [InlineData(0, true, true, false)]     // no user: refused even when privileged or set
        [InlineData(7, true, false, true)]     // privileged user: allowed without the setting
        [InlineData(7, false, true, true)]     // ordinary user with the setting on
        [InlineData(7, false, false, false)]   // ordinary user without it
        public void Administer_permission_follows_user_privilege_and_setting(int userId, bool privileged, bool settingOn, bool expected)
        {
            var settings = new UserSettings();
            // The setting is stored even in the zero-ID case, so a refusal there comes from the ID
            // check and not from an absent setting.
            settings.Values[(userId, "CanAdministerConnectors")] = settingOn;

            var permission = new AdministerPermission(new Requestor { ID = userId, Privileged = privileged }, settings);

            Assert.Equal(expected, permission.IsEnabled());
            // For example, (7, false, true) must read the setting once, giving [7], while (7,
            // true, false) and (0, true, true) must read nothing.
            Assert.Equal(privileged || userId == 0 ? new int[0] : new[] { userId }, settings.Asked);
        }
    }
}
