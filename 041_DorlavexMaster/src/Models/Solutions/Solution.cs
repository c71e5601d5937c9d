/*
 * Models a solution package as lists of dashboards, databases, sync items and other parts, plus a
 * name, description and version date. Every collection starts empty and VersionDate starts at
 * Shared.Constants.MinTransactionDate, so a new instance can be filled without null checks. Sync
 * sources and views are meant to go in through the IfUnique methods, which key them by name, and
 * GetAllSyncSourceNames merges names from the SyncSourceNames set, the views and the custom period
 * types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;
using Dorlavex.Master.Connectors;
using Dorlavex.Sync.Entities;
using Shared;
using Shared.Extensions;

namespace Dorlavex.Master.Models.Solutions
{
    /// <summary>
    /// Represents a Dorlavex Solution, the main model used for import/export/installation operations
    /// </summary>
    public class Solution
    {
        public Solution()
        {
            this.Dashboards = new List<Dashboard>();
            this.Databases = new List<Database>();
            this.Favourites = new List<Favourite>();
            this.SyncSourceNames = new HashSet<string>();
            this.SyncSources = new List<SyncSource>();
            this.SyncViews = new List<SyncView>();
            this.Integrations = new List<Integration>();
            this.Connectors = new List<SolutionConnector>();
            this.SyncScripts = new List<SolutionSyncAction>();
            this.Profiles = new List<Profile>();
            this.Calendars = new List<Calendar>();
            this.CustomPeriodTypes = new List<CustomPeriodType>();
            this.VersionDate = Shared.Constants.MinTransactionDate;
        }

        public List<Calendar> Calendars { get; set; }
        public List<CustomPeriodType> CustomPeriodTypes { get; set; }
        public List<Dashboard> Dashboards { get; set; }
        public List<Database> Databases { get; set; }
        public string Description { get; set; }
        public List<Favourite> Favourites { get; set; }
        public int? ID { get; set; }
        public List<Integration> Integrations { get; internal set; }
        public List<SolutionConnector> Connectors { get; internal set; }
        /// <summary>
        /// Validation rejects a null or empty Name and reports the key REQUIRED_PROPERTY.
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "REQUIRED_PROPERTY")]
        public string Name { get; set; }
        public string DorlavexVersion { get; set; }
        public List<Profile> Profiles { get; set; }
        public List<SolutionSyncAction> SyncScripts { get; set; }

        /// <summary>
        /// Synchronization dataset sources used for the import.
        /// NOTE: this has been replaced by SyncSource and SyncView,
        /// but we keep it because bootstrap is referencing to it
        /// </summary>
        public HashSet<string> SyncSourceNames { get; set; }

        public List<SyncSource> SyncSources { get; set; }
        public List<SyncView> SyncViews { get; set; }

        /// <summary>
        /// InstalledSolution.Upgrade compares this date to the stored one only to the whole second.
        /// </summary>
        public DateTime VersionDate { get; set; }

        /// <summary>
        /// Sources are unique by Name alone; the first one added with a name wins and later ones
        /// are ignored.
        /// </summary>
        public void AddSyncSourceIfUnique(SyncSource source)
        {
            if (!this.SyncSources.Any(s => s.Name == source.Name))
            {
                this.SyncSources.Add(source);
            }
        }

        /// <summary>
        /// The view's source is added first, so it is present even when the view itself is a
        /// duplicate. Views are unique by view name plus source name, so views named X on sources A
        /// and B are both kept; if a source of that name already exists, the view still refers to
        /// its own source object.
        /// </summary>
        public void AddSyncViewIfUnique(SyncView syncView)
        {
            this.AddSyncSourceIfUnique(syncView.SyncSource);

            if (!this.SyncViews.Any(v => v.Name == syncView.Name && v.SyncSource.Name == syncView.SyncSource.Name))
            {
                this.SyncViews.Add(syncView);
            }
        }

        public List<string> GetAllSyncSourceNames()
        {
            // Union drops duplicates and blank period-type names are skipped: set {A}, views on A
            // and B and a period type on C give [A, B, C]. A null SyncSourceNames yields an empty
            // list.
            return this.SyncSourceNames?.Union(SyncViews.Select(s => s.SyncSource.Name)).Union(this.CustomPeriodTypes.Where(tc => !string.IsNullOrWhiteSpace(tc.SyncSourceName)).Select(s => s.SyncSourceName)).ToList() ?? new List<string>();
        }

        public List<SyncSource> GetAllSyncSources()
        {
            // Returns the list itself, not a copy, so changes made by callers affect this
            // solution.
            return this.SyncSources;
        }

        /// <summary>
        /// Json.NET calls this by naming convention; returning false keeps SyncSourceNames out of
        /// written JSON while it can still be read in.
        /// </summary>
        public bool ShouldSerializeSyncSourceNames()
        {
            return false;
        }

        public class Calendar
        {
            public string Name { get; set; }
            public Dictionary<DateTime, decimal?> WorkingDays { get; set; }
        }

        public class Profile
        {
            public string Name { get; set; }
            public System.Collections.Generic.Dictionary<string, bool> Settings { get; set; }
        }
    }
}
