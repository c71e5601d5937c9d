#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.MultiLingual.LanguageResources;
    using Dorlavex.ViewModels;

    /// <summary>
    /// A nested-table widget (WidgetController.Nested, a partial): its name and description, then one block a nested
    /// query (1 to 3) with its database and hide-if-empty switch, linked to the query screen of that level
    /// (Query/Widget?index=) unless the widget is shown outside a sign-in or as an unsaved preview.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Widget/Nested.cshtml")]
    public class _Page_Views_Widget_Nested_cshtml : System.Web.Mvc.WebViewPage<WidgetViewModel>
    {
        public _Page_Views_Widget_Nested_cshtml()
        {
        }
        protected global_asax ApplicationInstance
        {
            get
            {
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
        public override void Execute()
        {
    bool isExternalView = ViewBag.IsExternalView ?? false;
    bool isPreview = ViewBag.IsPreview ?? false;
    DateTime modifiedOn = ViewBag.WidgetModifiedOn;
    var queries = new[] { Model.Query1, Model.Query2, Model.Query3 };

WriteLiteral("<div class=\"widget-nested\" data-widget-id=\"");
Write(Model.ID);
WriteLiteral("\" data-modified-on=\"");
Write(modifiedOn.ToString("o"));
WriteLiteral("\">\r\n    <h3>");
Write(Model.Name);
WriteLiteral("</h3>\r\n    <p>");
Write(Model.Description);
WriteLiteral("</p>\r\n");
            for (var i = 0; i < queries.Length; i++)
            {
                var nested = queries[i];
                if (nested == null)
                {
                    continue;
                }
WriteLiteral("    <div class=\"nested-query\" data-index=\"");
Write(i + 1);
WriteLiteral("\" data-database-id=\"");
Write(nested.DatabaseID);
WriteLiteral("\" data-hide-if-empty=\"");
Write(nested.HideIfEmpty ? "true" : "false");
WriteLiteral("\">\r\n");
                if (!isExternalView && !isPreview)
                {
WriteLiteral("        <a href=\"");
Write(Url.Action("Widget", "Query", new { id = Model.ID, index = i + 1 }));
WriteLiteral("\">");
Write(Language.Open);
WriteLiteral("</a>\r\n");
                }
WriteLiteral("    </div>\r\n");
            }
WriteLiteral("</div>\r\n");
        }
    }
}
#pragma warning restore 1591
