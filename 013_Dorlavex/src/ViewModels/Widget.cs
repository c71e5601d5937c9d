/*
 * View models for dashboard widgets: a text widget with a print flag, and a general widget
 * carrying layout, filters, display options, a main query and three nested query slots.
 * NestedQuery can turn itself into the XML model type through its Xml property.
 */
using Dorlavex.Models.Master;
using Dorlavex.QueryModels;
using System.Collections.Generic;

namespace Dorlavex.ViewModels
{
    public class TextWidgetViewModel
    {
        public bool ForPrint { get; set; }
        public Widget Widget { get; set; }
    }

    public class WidgetViewModel
    {
        public string Content { get; set; }
        public int DashboardID { get; set; }
        public int DatabaseID { get; set; }
        public string Description { get; set; }
        public string EntityType { get; set; }
        public string FilterOrder { get; set; }
        public IDictionary<string, string> Filters { get; set; }
        public int Height { get; set; }
        public bool HideSearchBox { get; set; }
        public int ID { get; set; }
        public bool IsFilterable { get; set; }
        public bool IsMinimisedOnOpen { get; set; }
        public int LineID { get; set; }
        public int LinkToDashboard { get; set; }
        public string Name { get; set; }
        public string NewLineName { get; set; }
        public int Position { get; set; }
        public QueryXml Query { get; set; }
        /// <summary>
        /// Exactly three nested query slots exist, each of which may be null.
        /// </summary>
        public NestedQuery Query1 { get; set; }
        public NestedQuery Query2 { get; set; }
        public NestedQuery Query3 { get; set; }
        public string RunAs { get; set; }
        public bool ShowUrl { get; set; }
        public string SortBy { get; set; }
        public string Type { get; set; }
        public string Url { get; set; }
        public int Width { get; set; }

        public class NestedQuery
        {
            public int DatabaseID { get; set; }
            public bool HideIfEmpty { get; set; }
            public QueryXml Query { get; set; }

            /// <summary>
            /// Each read builds a new XML object by copying the three fields, so changes to the
            /// returned object are not reflected back here.
            /// </summary>
            public Master.Models.WidgetXml.NestedQuery Xml
            {
                get
                {
                    return new Master.Models.WidgetXml.NestedQuery
                    {
                        DatabaseID = DatabaseID,
                        Query = this.Query,
                        HideIfEmpty = HideIfEmpty
                    };
                }
            }
        }
    }
}
