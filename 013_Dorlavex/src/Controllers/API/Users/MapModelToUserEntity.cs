/*
 * Copies a submitted user model onto a user entity and logs licence and organisational field
 * changes through the master context. It overwrites contact fields, licences, group fields,
 * folders, exports and the query-logging setting, in that order. Folders and exports are replaced
 * wholesale rather than merged. What the acting user may administer decides whether the CRM
 * restriction and the group, territory and team come from the model.
 */
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Models;
using Dorlavex.Models.Master;
using System;
using System.Linq;
using User = Dorlavex.Models.Master.User;
using UserFolder = Dorlavex.Models.Master.UserFolder;
using Setting = Dorlavex.Models.Master.Setting;

namespace Dorlavex.Controllers.API.Users
{
    public static class MapModelToUserEntity
    {
        private const string True = "true";
        private const string False = "false";

        public static void Map(DorlavexMaster master, SaveUserModel userModel, User user, bool isNewUser, bool IsCRMEnabled)
        {
            // user.CRMLicence is checked before it is overwritten below, so the restriction comes
            // from the model only when the user already held a CRM licence before this save.
            if (IsCRMEnabled && user.CRMLicence && master.User.CanAdminister("DorlavexCRM"))
            {
                user.CRMRestriction = userModel.CRMRestriction;
            }
            // Email may be null and stays null, but UserName must not be null because it is
            // trimmed without a check.
            user.Email = userModel.Email == null ? userModel.Email : userModel.Email.Trim();
            user.Mobile = userModel.Mobile;
            user.ModifiedOn = DateTime.UtcNow;
            user.Name = userModel.DisplayName;
            user.Phone = userModel.Phone;
            user.Username = userModel.UserName.Trim();

            // Old values are captured before assignment so each log entry gets the before and
            // after pair. Licence changes are logged for new and existing users alike.
            var initialDorlavexLicence = user.DorlavexLicence;
            var initialCRMLicence = user.CRMLicence;
            var initialRebatesLicence = user.RebatesLicence;
            user.DorlavexLicence = userModel.DorlavexLicence;
            user.CRMLicence = userModel.CRMLicence;
            user.RebatesLicence = userModel.RebatesLicence;
            master.AddUserFieldUpdatedLog(user, nameof(user.DorlavexLicence), initialDorlavexLicence, user.DorlavexLicence);
            master.AddUserFieldUpdatedLog(user, nameof(user.CRMLicence), initialCRMLicence.ToString(), user.CRMLicence.ToString());
            master.AddUserFieldUpdatedLog(user, nameof(user.RebatesLicence), initialRebatesLicence.ToString(), user.RebatesLicence.ToString());

            // A user who can administer AllUsers sets these from the model, with null turned into
            // an empty string. The change log is skipped for new users, since they have no earlier
            // values.
            if (master.User.CanAdminister("AllUsers"))
            {
                var initialGroupName = user.GroupName;
                var initialTerritory = user.Territory;
                var initialTeam = user.Team;

                user.GroupName = userModel.GroupName ?? string.Empty;
                user.Territory = userModel.Territory ?? string.Empty;
                user.Team = userModel.Team ?? string.Empty;

                if (!isNewUser)
                {
                    master.AddUserFieldUpdatedLog(user, nameof(user.GroupName), initialGroupName,  user.GroupName);
                    master.AddUserFieldUpdatedLog(user, nameof(user.Territory), initialTerritory, user.Territory);
                    master.AddUserFieldUpdatedLog(user, nameof(user.Team), initialTeam, user.Team);
                }
            }
            else if (isNewUser)
            {
                // A non-admin creating a user gives it the acting user's own group, territory and
                // team; a non-admin editing a user leaves these unchanged.
                user.GroupName = master.User.GroupName;
                user.Territory = master.User.Territory;
                user.Team = master.User.Team;
            }

            user.HomeDashboardID = userModel.HomeDashboardID;
            user.IsLDAPAuthenticated = userModel.IsLDAPAuthenticated;
            user.IsSSOAuthenticated = userModel.IsSSOAuthenticated;
            user.Language = userModel.Language;
            user.ShowSplash = userModel.ShowSplash;
            user.Timezone = userModel.Timezone;

            // ToList copies the collection first so that items can be removed while iterating.
            foreach (var folder in user.UserFolders.ToList())
            {
                user.UserFolders.Remove(folder);
            }

            foreach (var folderID in userModel.Folders)
            {
                // New folder links are added to the context's set with the user's ID, not to
                // user.UserFolders, and every link gets Sequence 0.
                master.UserFolders.Add(new UserFolder
                {
                    UserID = user.ID,
                    FolderID = folderID,
                    Sequence = 0
                });
            }

            foreach (var export in user.Exports.ToList())
            {
                user.Exports.Remove(export);
            }

            foreach (var exportID in userModel.Exports)
            {
                // Single throws when no export, or more than one, has the requested ID, so an
                // unknown export ID stops the mapping part way through.
                user.Exports.Add(master.Exports.Single(e => e.ID == exportID));
            }

            user.IsLocked = userModel.IsLocked;
            user.IsTemplate = userModel.IsTemplate;

            // Matching is case-insensitive because both sides are lowered, so a stored name of
            // "logquery" or "LOGQUERY" is updated rather than duplicated.
            string loqQuerySettingNameToUseForLookup = "LogQuery".ToLower();

            if (userModel.Logging)
            {
                if (user.Settings.Any(s => s.Name.ToLower() == loqQuerySettingNameToUseForLookup))
                {
                    // Single throws if more than one stored setting matches when case is ignored.
                    user.Settings.Single(s => s.Name.ToLower() == loqQuerySettingNameToUseForLookup).Value = True;
                }
                else
                {
                    var setting = new Setting
                    {
                        UserID = user.ID,
                        Name = "LogQuery",
                        Value = True
                    };
                    user.Settings.Add(setting);
                }
            }
            else
            {
                // With logging off, an absent setting stays absent rather than being created with
                // "false".
                if (user.Settings.Any(s => s.Name.ToLower() == loqQuerySettingNameToUseForLookup))
                {
                    user.Settings.Single(s => s.Name.ToLower() == loqQuerySettingNameToUseForLookup).Value = False;
                }
            }
        }
    }
}
