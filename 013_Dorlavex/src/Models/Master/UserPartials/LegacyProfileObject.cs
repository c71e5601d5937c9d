/*
 * Builds a flat string-keyed dictionary describing a user: identity and licence fields, profile
 * settings and mode flags, the ready databases the user can reach, optionally their folders, and a
 * summary of every other user. The licence module flags decide which profile fallback is used.
 * Later assignments overwrite earlier keys, so the order of the blocks decides which value wins on
 * a name clash.
 */
namespace Dorlavex.Models.Master.UserPartials
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using Dorlavex.Master.Models.Users;
    using Shared.Web.Infrastructure;

    public class LegacyProfileObject : Dictionary<string, object>
    {
        public LegacyProfileObject(DorlavexMaster master, User user, IAppContext appContext)
        {
            var licences = appContext.Master.LicenceSettings.GetLicences();

            // These two module flags are passed to GetProfileOrDefault, which uses them when
            // choosing the profile to fall back on.
            var canUseActualsReports = licences.Modules.FinancialStatements;
            var canUseBudgetReports = licences.Modules.BudgetingAndForecasting;

            var profile = user.GetProfileOrDefault(canUseActualsReports, canUseBudgetReports);

            var userProfileSettings = new UserProfileSettingDictionaryRepresentation(user, user, profile.Settings);

            // The numeric user ID is exposed only as a global identifier, and the same conversion
            // is applied to the other users below.
            this["ID"] = appContext.Master.GlobalIdentifierLookup.ToGlobalId<Dorlavex.Identity.UserId>(user.ID);
            this["CanDebug"] = user.CanDebug;
            this["DisplayName"] = user.DisplayName;
            this["Email"] = user.Email;
            this["IsAdministrator"] = user.IsAdministrator;
            this["Name"] = user.Name;
            this["Profile"] = profile.Name;
            this["Timezone"] = user.TimezoneOrDefault;
            this["Username"] = user.Username.Trim();
            this["Group"] = user.GroupName;
            this["Territory"] = user.Territory;
            this["Team"] = user.Team;
            this["DorlavexLicence"] = user.DorlavexLicence;
            this["CRMLicence"] = user.CRMLicence;
            this["RebatesLicence"] = user.RebatesLicence;
            // Formatted with the current culture's default ToString, so the text depends on the
            // server's culture settings.
            this["ModifiedOn"] = user.ModifiedOn.ToString();

            this["Licences"] = licences;

            // all the profile settings we want to force onto the legacy user
            foreach (var setting in userProfileSettings.UserProfileSettings)
            {
                this[setting.Key] = setting.Value;
            }
            
            // Assigned after the settings loop, so these six profile flags override any profile
            // setting that uses the same key.
            this["Mode_Any"] = profile.Mode_Any;
            this["Mode_Company_Any"] = profile.Mode_Company_Any;
            this["Mode_NonCompany_Any"] = profile.Mode_NonCompany_Any;
            this["Mode_Matrix_Any"] = profile.Mode_Matrix_Any;
            this["Export_Any"] = profile.Export_Any;
            this["Kind_Any"] = profile.Kind_Any;

            var userDatabases = new List<object>();

            // Only databases that master reports as ready are included, and the rest are silently
            // left out of UserDatabases.
            foreach (var ud in user.UserDatabases.Where(ud => master.DatabaseIsReady(ud.Database)))
            {
                userDatabases.Add(new
                {
                    ID = ud.Database.ID,
                    DisplayName = ud.Database.DisplayName,
                    DefaultPeriod = ud.DefaultPeriod?.Name,
                    Type = ud.Database.Type
                });
            }

            this["UserDatabases"] = userDatabases;

            // When sharing with folders is off, the Folders key is not added at all rather than
            // set to an empty list.
            if (profile.ShareWithFolders)
            {
                var folders = new List<object>();

                foreach (var uf in user.UserFolders.OrderBy(uf => uf.Folder.Name))
                {
                    folders.Add(new { ID = uf.Folder.ID, Name = uf.Folder.Name });
                }

                this["Folders"] = folders;
            }

            // The first ToList runs the filtered, name-ordered query before Select. The
            // projection, with its global ID conversion and Trim, therefore runs in memory over
            // loaded users instead of being translated to the database. The current user is
            // excluded.
            this["Users"] = master.Users
                .Where(u => u.ID != user.ID)
                .OrderBy(u => u.Name)
                .ToList()
                .Select(u => new
                {
                    ID = appContext.Master.GlobalIdentifierLookup.ToGlobalId<Dorlavex.Identity.UserId>(u.ID),
                    Name = u.Name,
                    Username = u.Username.Trim(),
                    ModifiedOn = u.ModifiedOn.ToString(),
                    Group = u.GroupName,
                    Team = u.Team,
                    Territory = u.Territory,
                })
                .ToList();
        }
    }
}
