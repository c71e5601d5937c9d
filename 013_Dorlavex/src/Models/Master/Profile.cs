/*
 * Holds a permission profile as a set of named boolean settings and exposes each permission as a
 * read-only property that looks up its own name through the string indexer. The indexer getter
 * scans ProfileSettings for the first setting with that exact name and treats a missing name as
 * false, so a profile grants only what it has stored as true. The *_Any properties OR together
 * groups of those lookups. Settings flattens the rows into a dictionary for callers that want
 * every value at once. Writes go through the indexer setter, which adds, updates or collapses
 * duplicate rows for a name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Shared.Extensions;

namespace Dorlavex.Models.Master
{
    public class Profile
    {
        /// <summary>
        /// Both collections start empty so a new, unsaved profile can be read and written through
        /// the indexer without null checks, and every flag then reads as false.
        /// </summary>
        public Profile()
        {
            ProfileSettings = new HashSet<ProfileSetting>();
            Users = new HashSet<User>();
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsUserProfile { get; set; }
        public bool IsSystemProfile { get; set; }

        public virtual ICollection<ProfileSetting> ProfileSettings { get; set; }
        public virtual ICollection<User> Users { get; set; }

        /// <summary>
        /// Each flag reads the setting of the same name through the indexer; the match uses string
        /// ==, which is exact and case-sensitive, so a row named "administration" does not count
        /// for Administration.
        /// </summary>
        public bool Administration => this["Administration"];
        public bool ChangeDimension => this["ChangeDimension"];
        public bool ChangeFilter => this["ChangeFilter"];
        public bool ChangeMeasures => this["ChangeMeasures"];
        public bool ChangeOptions => this["ChangeOptions"];
        public bool ChangeProperties => this["ChangeProperties"];
        public bool ChangeStream => this["ChangeStream"];
        public bool ChooseCustomPeriod => this["ChooseCustomPeriod"];
        public bool Comments => this["Comments"];
        public bool CountSumAverage => this["CountSumAverage"];
        public bool CRM_CreateAccount => this["CRM_CreateAccount"];
        public bool CRM_CreateCampaign => this["CRM_CreateCampaign"];
        public bool CRM_DeleteAccount => this["CRM_DeleteAccount"];
        public bool Dashboards => this["Dashboards"];
        public bool Databases => this["Databases"];
        /// <summary>
        /// True when any of the seven listed export flags is on; Export_Offline is not among them,
        /// so a profile with only Export_Offline set yields false here.
        /// </summary>
        public bool Export_Any => Export_CSV || Export_PDF || Export_Print || Export_XLSX || Export_Email || Export_KML || Export_Clipboard;
        public bool Export_Clipboard => this["Export_Clipboard"];
        public bool Export_CSV => this["Export_CSV"];
        public bool Export_Email => this["Export_Email"];
        public bool Export_KML => this["Export_KML"];
        public bool Export_Offline => this["Export_Offline"];
        public bool Export_PDF => this["Export_PDF"];
        public bool Export_Print => this["Export_Print"];
        public bool Export_XLSX => this["Export_XLSX"];
        public bool Favourites => this["Favourites"];
        public bool FocusAndReset => this["FocusAndReset"];
        public bool Format_Actual => this["Format_Actual"];
        public bool Format_Any => Format_Actual || Format_Share || Format_DailyAverage;
        public bool Format_DailyAverage => this["Format_DailyAverage"];
        public bool Format_Share => this["Format_Share"];
        public bool FormatMeasures => this["FormatMeasures"];
        public bool HideTotal => this["HideTotal"];
        public bool Kind_Any => Kind_Grid || Kind_Chart || Kind_Map;
        public bool Kind_Chart => this["Kind_Chart"];
        public bool Kind_Grid => this["Kind_Grid"];
        public bool Kind_Map => this["Kind_Map"];
        public bool LockSelection => this["LockSelection"];
        public bool ManageDashboards => this["ManageDashboards"];
        public bool ManageFavourites => this["ManageFavourites"];
        public bool ManageSubscriptions => this["ManageSubscriptions"];
        /// <summary>
        /// Each leaf flag rescans ProfileSettings, so one read of this can scan the collection many
        /// times; || stops at the first flag that is true.
        /// </summary>
        public bool Mode_Any => Mode_Company_Any || Mode_NonCompany_Any;
        public bool Mode_Company_Any => Mode_CompanyMoving || Mode_CompanyPeriod || Mode_CompanyStream || Mode_CompanyTotal;
        public bool Mode_CompanyMoving => this["Mode_CompanyMoving"];
        public bool Mode_CompanyPeriod => this["Mode_CompanyPeriod"];
        public bool Mode_CompanyStream => this["Mode_CompanyStream"];
        public bool Mode_CompanyTotal => this["Mode_CompanyTotal"];
        public bool Mode_Custom => this["Mode_Custom"];
        public bool Mode_Market => this["Mode_Market"];
        public bool Mode_Market_Any => Mode_Market || Mode_MarketVariance;
        public bool Mode_MarketVariance => this["Mode_MarketVariance"];
        public bool Mode_Matrix => this["Mode_Matrix"];
        public bool Mode_Matrix_Any => Mode_Matrix || Mode_MatrixShare || Mode_MatrixVariance;
        public bool Mode_MatrixShare => this["Mode_MatrixShare"];
        public bool Mode_MatrixVariance => this["Mode_MatrixVariance"];
        public bool Mode_Moving => this["Mode_Moving"];
        /// <summary>
        /// Groups every Mode_ flag outside the Company ones, so the Market and Matrix variants
        /// counted by Mode_Market_Any and Mode_Matrix_Any are also counted here.
        /// </summary>
        public bool Mode_NonCompany_Any => Mode_Custom || Mode_Matrix || Mode_MatrixShare || Mode_MatrixVariance || Mode_Moving || Mode_Period || Mode_Search || Mode_Stream || Mode_Total || Mode_Transaction || Mode_Variance || Mode_PeriodVariance || Mode_PeriodStream || Mode_Market || Mode_MarketVariance;
        public bool Mode_Period => this["Mode_Period"];
        public bool Mode_PeriodStream => this["Mode_PeriodStream"];
        public bool Mode_PeriodVariance => this["Mode_PeriodVariance"];
        public bool Mode_Search => this["Mode_Search"];
        public bool Mode_Stream => this["Mode_Stream"];
        public bool Mode_Total => this["Mode_Total"];
        public bool Mode_Transaction => this["Mode_Transaction"];
        public bool Mode_Variance => this["Mode_Variance"];
        public bool MonthToDate => this["MonthToDate"];
        public bool DorlavexCRM => this["DorlavexCRM"];
        public bool RunAs => this["RunAs"];
        public bool SaveCustomPeriod => this["SaveCustomPeriod"];
        public bool SaveDashboard => this["SaveDashboard"];
        public bool SaveFavourite => this["SaveFavourite"];
        public bool Search => this["Search"];
        /// <summary>
        /// Builds a new dictionary on every read and keeps only the first value for each name,
        /// which matches the indexer: rows (A, true) and (A, false) give A = true. Editing the
        /// returned dictionary leaves the profile unchanged.
        /// </summary>
        public Dictionary<string, bool> Settings
        {
            get
            {
                var settings = new Dictionary<string, bool>();

                foreach (var profileSetting in ProfileSettings)
                {
                    if (!settings.ContainsKey(profileSetting.Name))
                    {
                        settings.Add(profileSetting.Name, profileSetting.Value);
                    }
                }

                return settings;
            }
        }
        public bool ShareWithFolders => this["ShareWithFolders"];
        public bool ShareWithUsers => this["ShareWithUsers"];
        public bool ShowAverage => this["ShowAverage"];
        public bool ShowOthers => this["ShowOthers"];
        public bool Subscribe => this["Subscribe"];
        public bool TimedRefresh => this["TimedRefresh"];
        /// <summary>
        /// Reading a name stored more than once returns the first match, the one the setter keeps;
        /// only the setter removes such duplicates.
        /// </summary>
        public bool this[string name]
        {
            get
            {
                // Any guards First, which would throw for a missing name, so an unknown name reads
                // as false instead of failing.
                return ProfileSettings.Any(s => s.Name == name) && ProfileSettings.First(s => s.Name == name).Value;
            }
            set
            {
                // The count picks the branch: zero adds a row, one updates it in place, and more
                // than one trims the extras before updating.
                var settingCount = ProfileSettings.Count(s => s.Name == name);

                if (settingCount == 0)
                {
                    ProfileSettings.Add(
                        new ProfileSetting
                        {
                            Name = name,
                            Value = value
                        }
                    );
                }
                else
                {
                    if (settingCount > 1)
                    {
                        // Skip(1) keeps the first match, the one the getter reads, and ToList
                        // copies the rest before removal so the collection is not changed while it
                        // is being enumerated. Example: rows (A, true) and (A, false) lose the
                        // second row, and then the first takes the new value.
                        foreach (var setting in ProfileSettings.Where(s => s.Name == name).Skip(1).ToList())
                        {
                            ProfileSettings.Remove(setting); //There should not be any duplicate settings, but some databases have it
                        }
                    }

                    // After the trim exactly one row carries this name, so Single finds it.
                    ProfileSettings.Single(s => s.Name == name).Value = value;
                }
            }
        }
    }
}
