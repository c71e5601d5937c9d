/*
 * Maps a dashboard widget whose type-specific settings live in one XML string. Each wrapper
 * property parses Xml on every get, and on set parses, changes one field and serialises the whole
 * string back. Metadata first runs the widget query updater on the widget. It then assembles a
 * type-dependent dictionary through a chain of switch cases that all end by adding Width. Filters
 * are exchanged with callers using global user identifiers, but stored with numeric user IDs.
 */
namespace Dorlavex.Models.Master
{
    using System;
    using System.Collections.Generic;
    using Dorlavex.Master.Models;
    using Dorlavex.Models.Master.QueryUpdating;

    public class Widget
    {
        public int ID { get; set; }
        public int LineID { get; set; }
        public int Position { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public bool IsMinimisedOnOpen { get; set; }
        public bool IsFilterable { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int? GridWidth { get; set; }
        public int? GridHeight { get; set; }
        public int? GridXPosition { get; set; }
        public int? GridYPosition { get; set; }
        public int? DatabaseID { get; set; }
        public string QueryXml { get; set; }
        /// <summary>
        /// The single store for the wrapped settings below. Setting two properties in a row parses
        /// and rewrites it twice, each time building on the previous result.
        /// </summary>
        public string Xml { get; set; }
        public DateTime ModifiedOn { get; set; }
        public bool? HideSearchBox { get; set; }
        public string FilterOrder { get; set; }

        public virtual Database Database { get; set; }
        public virtual Line Line { get; set; }

        public string Content
        {
            get => WidgetXml.FromXml(Xml).Content;

            set
            {
                var widgetXml = WidgetXml.FromXml(Xml);
                widgetXml.Content = value;
                Xml = widgetXml.ToString(false);
            }
        }

        public string EntityType
        {
            get => WidgetXml.FromXml(Xml).EntityType;

            set
            {
                var widgetXml = WidgetXml.FromXml(Xml);
                widgetXml.EntityType = value;
                Xml = widgetXml.ToString(false);
            }
        }

        /// <summary>
        /// Copies the stored filters into a new dictionary, converting a numeric FilterOwnerID into
        /// a global user identifier. For example, "42" becomes the global ID for user 42. A
        /// non-numeric value is passed through unchanged. Because Add is used, a repeated key in
        /// the stored filters throws.
        /// </summary>
        public IDictionary<string, string> GetFilters(Dorlavex.Identity.IGlobalIdentifierLookup globalIdentifierLookup)
        {
            var widgetXml = WidgetXml.FromXml(Xml);
            var widgetXmlFilters = widgetXml.Filters;

            IDictionary<string, string> filters = new Dictionary<string, string>();
            foreach (var filter in widgetXmlFilters)
            {
                var newValue = filter.Value;
                if (filter.Key == "FilterOwnerID" && int.TryParse(newValue, out var filterOwnerID))
                {
                    newValue = globalIdentifierLookup.ToGlobalId<Dorlavex.Identity.UserId>(filterOwnerID);
                }

                filters.Add(new KeyValuePair<string, string>(filter.Key, newValue));
            }

            return filters;
        }

        /// <summary>
        /// Replaces every stored filter with the given set, rather than merging into the existing
        /// ones. FilterOwnerID goes back through ToID and is stored as the numeric ID's text. The
        /// result is written to Xml once, after the loop.
        /// </summary>
        public void SetFilters(IDictionary<string, string> filters, Dorlavex.Identity.IGlobalIdentifierLookup globalIdentifierLookup)
        {
            var widgetXml = WidgetXml.FromXml(Xml);
            widgetXml.Filters = new List<WidgetXml.KeyValuePair<string, string>>();
            foreach (var filter in filters)
            {
                var newValue = filter.Value;
                if (filter.Key == "FilterOwnerID")
                {
                    newValue = globalIdentifierLookup.ToID<Dorlavex.Identity.UserId>(newValue).ToString();
                }

                widgetXml.Filters.Add(new WidgetXml.KeyValuePair<string, string>(filter.Key, newValue));
            }

            Xml = widgetXml.ToString(false);
        }

        public int LinkToDashboard
        {
            get => WidgetXml.FromXml(Xml).LinkToDashboard;

            set
            {
                var widgetXml = WidgetXml.FromXml(Xml);
                widgetXml.LinkToDashboard = value;
                Xml = widgetXml.ToString(false);
            }
        }

        public string RunAs
        {
            get => WidgetXml.FromXml(Xml).RunAs;

            set
            {
                var widgetXml = WidgetXml.FromXml(Xml);
                widgetXml.RunAs = value;
                Xml = widgetXml.ToString(false);
            }
        }

        public bool ShowUrl
        {
            get => WidgetXml.FromXml(Xml).ShowUrl;

            set
            {
                var widgetXml = WidgetXml.FromXml(Xml);
                widgetXml.ShowUrl = value;
                Xml = widgetXml.ToString(false);
            }
        }

        public string SortBy
        {
            get => WidgetXml.FromXml(Xml).SortBy;

            set
            {
                var widgetXml = WidgetXml.FromXml(Xml);
                widgetXml.SortBy = value;
                Xml = widgetXml.ToString(false);
            }
        }

        public string Url
        {
            get => WidgetXml.FromXml(Xml).Url;

            set
            {
                var widgetXml = WidgetXml.FromXml(Xml);
                widgetXml.Url = value;
                Xml = widgetXml.ToString(false);
            }
        }

        /// <summary>
        /// The getter returns a freshly parsed object, so changing it does not alter Xml until it
        /// is assigned back through the setter.
        /// </summary>
        public WidgetXml WidgetXml
        {
            get => WidgetXml.FromXml(Xml);
            set => Xml = value.ToString(false);
        }

        /// <summary>
        /// Reads Line.Dashboard, so both navigation properties must be loadable when this runs. A
        /// widget type not listed in the switch throws.
        /// </summary>
        public Dictionary<string, object> Metadata(Dorlavex.AppContext appContext)
        {
            var returnDictionary = new Dictionary<string, object>()
            {
                {"DashboardID", Line.DashboardID},
                {"Description", Description},
                {"FilterOrder", FilterOrder},
                {"GridHeight", GridHeight},
                {"GridWidth", GridWidth},
                {"GridXPosition", GridXPosition},
                {"GridYPosition", GridYPosition},
                {"Height", Height},
                {"ID", ID},
                {"IsFilterable", IsFilterable},
                {"IsMinimisedOnOpen", IsMinimisedOnOpen},
                {"LineID", LineID},
                {"LinkToDashboard", LinkToDashboard},
                {"Name", Name},
                {"OwnerID", Line.Dashboard.OwnerID != null ? appContext.GlobalIdentifierLookup.ToGlobalId<Dorlavex.Identity.UserId>(Line.Dashboard.OwnerID.Value) : null},
                {"Position", Position},
                {"RunAs", RunAs},
                {"Type", Type}
            };

            // Runs before any type-specific entry is read from Xml or QueryXml, so whatever the
            // updater writes back to this widget is what the returned queries show.
            new WidgetQueryUpdater(appContext.Master, appContext.Cache.DatabaseMetadataCache).Update(this);

            // Every known case ends by jumping to "Text", which adds Width. For example, "List"
            // adds EntityType, SortBy and Filters and then Width. "Grid" with DatabaseID 5 adds
            // Query, DatabaseID 5, HideSearchBox and then Width.
            switch (this.Type)
            {
                case "List":
                    returnDictionary.Add("EntityType", EntityType);
                    returnDictionary.Add("SortBy", SortBy);
                    returnDictionary.Add("Filters", GetFilters(appContext.GlobalIdentifierLookup));
                    goto case "Text";
                case "Nested":
                    // Parsed once here and reused for all three slots, instead of parsing Xml
                    // again through the property for each one.
                    var widgetXml = this.WidgetXml;
                    if (widgetXml.Query1 != null)
                    {
                        var nestedQuery = widgetXml.Query1;
                        // HideSearchBox is fixed to false for nested queries, whatever the
                        // widget's own HideSearchBox holds.
                        returnDictionary.Add("Query1", new
                        {
                            DatabaseID = nestedQuery.DatabaseID,
                            Query = nestedQuery.Query,
                            HideSearchBox = false,
                        });
                    }

                    if (widgetXml.Query2 != null)
                    {
                        var nestedQuery = widgetXml.Query2;
                        returnDictionary.Add("Query2", new
                        {
                            DatabaseID = nestedQuery.DatabaseID,
                            Query = nestedQuery.Query,
                            HideSearchBox = false,
                        });
                    }

                    if (widgetXml.Query3 != null)
                    {
                        var nestedQuery = widgetXml.Query3;
                        returnDictionary.Add("Query3", new
                        {
                            DatabaseID = nestedQuery.DatabaseID,
                            Query = nestedQuery.Query,
                            HideSearchBox = false,
                        });
                    }
                    goto case "Text";
                case "Grid":
                case "Chart":
                case "Map":
                case "Query":
                    // The query and database are sent only when a database is set, while
                    // HideSearchBox is always added, even when it is null.
                    if (DatabaseID != null)
                    {
                        returnDictionary.Add("Query", Dorlavex.QueryModels.QueryXml.FromXml(QueryXml));
                        returnDictionary.Add("DatabaseID", DatabaseID.Value);
                    }

                    returnDictionary.Add("HideSearchBox", HideSearchBox);
                    goto case "Text";
                case "Value":
                case "Trend":
                    if (DatabaseID != null)
                    {
                        returnDictionary.Add("DatabaseID", DatabaseID.Value);
                        returnDictionary.Add("Query", Dorlavex.QueryModels.QueryXml.FromXml(QueryXml));
                    }

                    // Parses Xml directly here rather than going through the Content property;
                    // both read the same value.
                    returnDictionary.Add("Content", WidgetXml.FromXml(Xml).Content);
                    goto case "Text";
                case "Url":
                    returnDictionary.Add("Url", Url);
                    returnDictionary.Add("ShowUrl", ShowUrl);
                    goto case "Text";
                case "Text":
                    returnDictionary.Add("Width", Width);
                    break;
                default:
                    throw new Exception(Dorlavex.MultiLingual.LanguageResources.Language.UnknownWidgetType);
            }

            return returnDictionary;
        }

        /// <summary>
        /// Matches the widget's own database or any filled nested-query slot. A null DatabaseID
        /// never equals an int, so it falls through to the slots. Each WidgetXml access below
        /// parses Xml again.
        /// </summary>
        public bool UsesDatabase(int databaseID)
        {
            return DatabaseID == databaseID
                || (WidgetXml.Query1 != null && WidgetXml.Query1.DatabaseID == databaseID)
                || (WidgetXml.Query2 != null && WidgetXml.Query2.DatabaseID == databaseID)
                || (WidgetXml.Query3 != null && WidgetXml.Query3.DatabaseID == databaseID);
        }
    }
}
