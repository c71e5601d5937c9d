/*
 * Turns a solution template's database description into an EFDatabase entity, either creating a
 * new one or updating an existing one in place. Both Apply paths pick a display name, apply each
 * defined period, write the build schedule, replace the settings and append a new version built
 * from the Design JSON. The entity ends up in ResultantDatabaseEntity, where callers read its
 * final name and contents once Apply has run. Only the create path makes the installing user the
 * owner.
 */
using Newtonsoft.Json;
using Dorlavex.Master.Entities;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Models.Solutions
{
    public class Database : ManagedItem
    {
        public Database()
        {
            DefinedPeriods = new List<DefinedPeriod>();
            Settings = new Dictionary<string, string>();
        }

        public List<DefinedPeriod> DefinedPeriods { get; set; }
        public string Design { get; set; }
        public string Name { get; set; }
        public BuildSchedule Schedule { get; set; }
        public Dictionary<string, string> Settings { get; set; }
        public string Type { get; set; }

        [JsonIgnore]
        internal EFDatabase ResultantDatabaseEntity { get; private set; }

        #region Updaters

        internal void Apply(MasterContext masterContext, DateTime asOfTimestamp, string solutionName)
        {
            // The new entity gets a name no other database uses, and the flag passed is true only
            // when Type is exactly "Finance", compared case-sensitively.
            EFDatabase databaseEntity = masterContext.DatabaseStore.CreateNewDatabaseFromSolution(GetNewName(masterContext), Type == "Finance");

            // Every template period is added as a new period entity on the database; a period
            // whose Type is not recognised adds nothing.
            foreach(DefinedPeriod definedPeriod in DefinedPeriods)
            {
                definedPeriod.Apply(databaseEntity);
            }

            ApplyInstallerAsOwner(databaseEntity, masterContext);
            ApplySchedule(databaseEntity);
            ApplySettings(databaseEntity, masterContext);
            ApplyDesign(databaseEntity, asOfTimestamp, masterContext.User.ID, solutionName);

            // Set last, so it is null until an Apply overload has finished.
            this.ResultantDatabaseEntity = databaseEntity;
        }

        internal void Apply(EFDatabase databaseEntity, MasterContext masterContext, DateTime asOfTimestamp, string solutionName)
        {
            // The current display name is kept when it already equals Name; otherwise a free
            // variant of Name is chosen, ignoring this database's own current name.
            databaseEntity.DisplayName = GetNewName(masterContext, databaseEntity.DisplayName);

            foreach(DefinedPeriod templateDefinedPeriod in DefinedPeriods)
            {
                // Periods are matched by name, so a template period updates a same-named existing
                // period instead of duplicating it; existing periods with no template counterpart
                // are left as they are.
                var definedPeriodEntity = databaseEntity.DefinedPeriods.FirstOrDefault(dp => dp.Name == templateDefinedPeriod.Name);

                if(definedPeriodEntity == null)
                {
                    templateDefinedPeriod.Apply(databaseEntity);
                }
                else
                {
                    templateDefinedPeriod.Apply(definedPeriodEntity);
                }
            }

            // Unlike the create path, owners are not reassigned here.
            ApplySchedule(databaseEntity);
            ApplySettings(databaseEntity, masterContext);
            ApplyDesign(databaseEntity, asOfTimestamp, masterContext.User.ID, solutionName);

            this.ResultantDatabaseEntity = databaseEntity;
        }

        private void ApplyDesign(EFDatabase databaseEntity, DateTime asOfTimestamp, int userID, string solutionName)
        {
            EFVersion version = new EFVersion
            {
                ModifiedOn = asOfTimestamp
            };
            // One change-log entry records the solution name the version was installed from.
            List<Project.ChangeLog> changeLogs = new List<Project.ChangeLog>
            {
                new Project.ChangeLog { Type = "CL_SolutionInstalledFrom_", Values = new List<object> { solutionName } },
            };

            var project = JsonConvert.DeserializeObject<Project.Project>(Design);
            project.SetMissingEntityIdentifiers();
            foreach(var dimension in project.Dimensions)
            {
                // Data item IDs are replaced with -1, -2, -3 and so on, restarting at -1 for each
                // dimension; two dimensions with two items each both get -1 and -2.
                int tmpID = -1;
                foreach(var member in dimension.DataItems)
                {
                    member.id = tmpID--;
                }
            }
            foreach(var stream in project.Streams)
            {
                // Streams are renumbered the same way, restarting at -1 per stream.
                int tmpID = -1;
                foreach(var member in stream.DataItems)
                {
                    member.id = tmpID--;
                }
            }

            version.Project = JsonConvert.SerializeObject(project);
            version.UserID = userID;
            // The new version number is one above the highest existing one: versions 1 and 4 give
            // 5, and a database with no versions gets 1.
            version.Number = databaseEntity.Versions.Any() ? databaseEntity.Versions.Max(x => x.Number) + 1 : 1;
            version.ChangeLogs = JsonConvert.SerializeObject(changeLogs);
            databaseEntity.Versions.Add(version);
        }

        private void ApplyInstallerAsOwner(EFDatabase databaseEntity, MasterContext masterContext)
        {
            databaseEntity.Owners = new List<EFUser>() { masterContext.UserEntity };
        }

        private void ApplySchedule(EFDatabase databaseEntity)
        {
            // Schedule JSON is stored only when IsOnSync accepts the frequency; otherwise it is
            // cleared. A null Schedule passes a null frequency.
            databaseEntity.BuildScheduleJSON = BuildSchedule.Frequencies.IsOnSync(Schedule?.Frequency)
                ? Schedule?.ToJson()
                : null;

            // The database is unsuspended and its next run is recomputed only after the schedule
            // JSON is written, so the recomputation sees the new schedule.
            databaseEntity.IsSuspended = false;
            databaseEntity.UpdateNextRunFromBuildSchedule();
        }

        private void ApplySettings(EFDatabase databaseEntity, MasterContext masterContext)
        {
            // We need to make sure that this setting is true, so overwrite it.
            Settings["UseABSwapMethod"] = "True";

            // All existing settings are removed from the context, so any setting that is not in
            // the template's dictionary is dropped.
            if(databaseEntity.Settings.Count > 0)
            {
                masterContext.MasterEntities.EFSettings.RemoveRange(databaseEntity.Settings);
            }

            foreach(string key in Settings.Keys)
            {
                // Each setting is stamped with the current UTC time, not with asOfTimestamp.
                var setting = new EFSetting
                {
                    Name = key,
                    Value = Settings[key],
                    ModifiedOn = DateTime.UtcNow
                };
                databaseEntity.Settings.Add(setting);
            }
        }

        #endregion

        /// <summary>
        /// Returns currentName when it equals Name; otherwise it tries Name, then "Name (1)", "Name
        /// (2)" and so on. If "Sales" and "Sales (1)" are taken, the result is "Sales (2)". A
        /// database named currentName never counts as a clash.
        /// </summary>
        private string GetNewName(MasterContext masterContext, string currentName = null)
        {
            if(Name == currentName)
            {
                return currentName;
            }
            else
            {
                int i = 0;
                string newName = Name;

                // Tracked-but-unsaved entities in Local are checked as well as the stored rows,
                // because a database query does not see entities that were added earlier in the
                // same install.
                while(masterContext.MasterEntities.EFDatabases.Local.Any(d => (currentName == null || (currentName != null && currentName != d.DisplayName)) && d.DisplayName == newName) ||
                      masterContext.MasterEntities.EFDatabases.Any(d => (currentName == null || (currentName != null && currentName != d.DisplayName)) && d.DisplayName == newName))
                {
                    i++;
                    newName = $"{Name} ({i})";
                }
                return newName;
            }
        }
    }
}
