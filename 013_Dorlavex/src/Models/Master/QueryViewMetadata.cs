/*
 * Gathers what a query view needs for one user and database into a single object for JSON: filter
 * labels, calendar names, custom views, query exports, a row limit, per-measure formatting,
 * restricted accounts and a next-gen flag. The public constructor does all the work. It reads
 * cached database and user-database metadata and combines it with the current user's own settings.
 * The private constructor only creates the empty collections that the public one then fills.
 * ToJson serializes the finished object with Json.NET.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Handlers;
using Dorlavex.Master.Models;
using Dorlavex.Models.Master.QueryViewMetadataHandlers;
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Models.Master
{
    public class QueryViewMetadata
    {
        private QueryViewMetadata()
        {
            Calendars = new List<string>();
            CustomModes = new Dictionary<string, object>();
            CustomProperties = new Dictionary<string, List<string>>();
            Exports = new List<object>();
            Filters = new List<Filter>();
            MeasureFormatting = new List<UserMeasureFormatting>();
        }

        public QueryViewMetadata(
            DorlavexMaster master,
            Dorlavex.Cache.Cache cache,
            UserDatabase userDatabase,
            Dorlavex.Master.Contexts.ICalendarContext calendarContext,
            Dorlavex.App.Settings.NextGenModesSetting nextGenModesSetting
        ) : this()
        {
            // Both metadata objects come from the cache, the first keyed by database name and the
            // second by the user database itself.
            var databaseMetadata = cache.DatabaseMetadataCache.GetOrGenerateValue(userDatabase.Database.Name);
            var userDatabaseMetadata = cache.UserDatabaseMetadataCache.GetOrGenerateValue(userDatabase);

            Filters = GenerateFilters(databaseMetadata);

            foreach (var calendar in calendarContext.GetAll())
                Calendars.Add(calendar.Name);

            foreach (var view in userDatabase.Database.CustomViews.OrderBy(v => v.Name))
            {
                // Views owned by another user are skipped, and views with no owner are included
                // for everyone.
                if (view.OwnerID.HasValue && view.OwnerID.Value != master.User.ID)
                    continue;

                // A view without a dimension becomes a custom mode keyed by its name, so two such
                // visible views with one name make Add throw ArgumentException. Views with a
                // dimension are grouped by dimension, in name order because of the OrderBy above.
                if (string.IsNullOrEmpty(view.Dimension))
                    CustomModes.Add(view.Name, view.Columns);
                else
                {
                    if (!CustomProperties.ContainsKey(view.Dimension))
                        CustomProperties[view.Dimension] = new List<string>();

                    CustomProperties[view.Dimension].Add(view.Name);
                }
            }

            foreach (var exportDatabase in userDatabase.Database.ExportDatabases)
            {
                var export = exportDatabase.Export;

                // Only exports of type "Query", in any letter case, are offered. Each becomes an
                // anonymous object, so its property names are the ones the JSON shows.
                if (export.Type.ToLower() == "Query".ToLower())
                    Exports.Add(new
                    {
                        ID = exportDatabase.ExportID,
                        Name = export.Name,
                        GroupName = export.GroupName,
                        exportDatabase.Stream,
                        exportDatabase.Dimension
                    });
            }

            // The row limit defaults to 10000, is replaced by a non-empty master TranCount, and
            // then by a non-empty user TranCount. Example: master "5000" with user "200" gives
            // 200, and master "5000" with an empty user value gives 5000. int.Parse throws if a
            // present value is not an integer.
            RowLimit = 10000;

            if (!string.IsNullOrEmpty(master["TranCount"]))
                RowLimit = int.Parse(master["TranCount"]);

            if (!string.IsNullOrEmpty(master.User["TranCount"]))
                RowLimit = int.Parse(master.User["TranCount"]);

            // Each measure starts visible with its metadata format; a stored user formatting for
            // the same measure name and database then overrides both format and visibility.
            foreach (var measure in userDatabaseMetadata.Measures)
            {
                var measureFormat = new UserMeasureFormatting
                {
                    ID = measure.ID,
                    Name = measure.Name,
                    FormatString = measure.Format,
                    IsVisible = true
                };

                var measureFormatStetting = master.User.UserMeasureFormattings
                    .FirstOrDefault(umf => umf.Measure == measure.Name && umf.DatabaseID == userDatabase.DatabaseID);

                if (measureFormatStetting != null)
                {
                    measureFormat.FormatString = measureFormatStetting.FormatString;
                    measureFormat.IsVisible = measureFormatStetting.IsVisible;
                }

                MeasureFormatting.Add(measureFormat);
            }

            // If the user has hidden every measure, the first one is made visible again so at
            // least one is shown; with no measures at all, First throws InvalidOperationException.
            if (!MeasureFormatting.Any(m => m.IsVisible))
            {
                var first = MeasureFormatting.First();
                first.IsVisible = true;
            }

            RestrictedAccounts = new GetRestrictedAccounts().Handle(new GetRestrictedAccountsQuery
            {
                DatabaseID = userDatabase.Database.ID,
                Settings = master.Settings
            });

            HasNextGen = nextGenModesSetting.TypedValue;
        }

        public List<string> Calendars { get; set; }
        /// <summary>
        /// These private setters mean CustomModes, CustomProperties, Exports and RowLimit can be
        /// assigned only inside this class.
        /// </summary>
        public Dictionary<string, object> CustomModes { get; private set; }
        public Dictionary<string, List<string>> CustomProperties { get; private set; }
        public List<object> Exports { get; private set; }
        public List<Filter> Filters { get; set; }
        public bool HasNextGen { get; set; }
        public List<UserMeasureFormatting> MeasureFormatting { get; set; }
        public List<string> RestrictedAccounts { get; set; }
        public int RowLimit { get; private set; }

        /// <summary>
        /// Static so callers can build filters from metadata alone. Each label uses the database
        /// synonym when it is not blank and the localized default text otherwise. SalesOnly reads
        /// the "Sales" synonym key, while the other filters use keys matching their own names.
        /// Example: a Sales synonym of "Orders" labels SalesOnly as "Orders".
        /// </summary>
        public static List<Filter> GenerateFilters(DatabaseMetadata databaseMetadata)
        {
            return new List<Filter>
            {
                new Filter
                {
                    Key = "SalesOnly",
                    DisplayName = string.IsNullOrWhiteSpace(databaseMetadata.Synonyms["Sales"]) 
                		? Language.SalesOnly 
                		: databaseMetadata.Synonyms["Sales"],
                    HelpEntry = "Query_Filter_SalesOnly"
                },
                new Filter
                {
                    Key = "NoSales",
                    DisplayName = string.IsNullOrWhiteSpace(databaseMetadata.Synonyms["NoSales"]) 
                		? Language.NoSales 
                		: databaseMetadata.Synonyms["NoSales"],
                    HelpEntry = "Query_Filter_NoSales"
                },
                new Filter
                {
                    Key = "Opportunities",
                    DisplayName = string.IsNullOrWhiteSpace(databaseMetadata.Synonyms["Opportunities"]) 
                		? Language.Opportunities 
                		: databaseMetadata.Synonyms["Opportunities"],
                    HelpEntry = "Query_Filter_Opportunities"
                }
            };
        }

        /// <summary>
        /// Serializes every public property, including the nested filter and formatting objects;
        /// pass Formatting.Indented for readable output.
        /// </summary>
        public string ToJson(Formatting formatting = Formatting.None)
        {
            return JsonConvert.SerializeObject(this, formatting);
        }

        public class Filter
        {
            public string DisplayName { get; set; }
            public string HelpEntry { get; set; }
            public string Key { get; set; }
        }

        public class UserMeasureFormatting
        {
            public string FormatString { get; set; }
            public int ID { get; set; }
            public bool IsVisible { get; set; }
            public string Name { get; set; }
        }
    }
}
