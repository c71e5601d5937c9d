#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.Models.Master;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The home page and the Dashboards, Databases and Favourites lists (HomeController): ViewBag.Type picks the list
    /// ("Dashboard", "Database", "Favourite"; "home" shows all three), each entry a link to the screen that opens it.
    /// When the React home page is on, its Head and Body (ViewBag) are the page instead of the lists.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Home/Index.cshtml")]
    public class _Page_Views_Home_Index_cshtml : System.Web.Mvc.WebViewPage<DorlavexMaster>
    {
        public _Page_Views_Home_Index_cshtml()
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
    string type = ViewBag.Type;
    string head = ViewBag.Head;
    string body = ViewBag.Body;
    var user = Model.User;

    DefineSection("stylesheets", () =>
    {
        Write(Html.Raw(head));
    });

WriteLiteral("<div class=\"home\" data-type=\"");
Write(type);
WriteLiteral("\">\r\n    <h1>");
Write(ViewBag.Title);
WriteLiteral("</h1>\r\n");

    if (!string.IsNullOrEmpty(body))
    {
        Write(Html.Raw(body));
    }
    else
    {
        if (type == "home" || type == "Database")
        {
            WriteList("databases", Language.Databases, null,
                user.UserDatabases.Where(ud => ud.Database != null).OrderBy(ud => ud.Sequence ?? int.MaxValue).ThenBy(ud => ud.Database.DisplayName)
                    .Select(ud => Tuple.Create(ud.Database.DisplayName, ud.Database.IsFinance
                        ? Url.Action("FS", "Home", new { id = ud.DatabaseID })
                        : Url.Action("Database", "Query", new { id = ud.DatabaseID }))));
        }
        if (type == "home" || type == "Dashboard")
        {
            WriteList("dashboards", Language.Dashboards, Language.NoDashboards,
                user.AllDashboards.OrderBy(d => d.Name)
                    .Select(d => Tuple.Create(d.Name, Url.Action("Index", "Dashboard", new { id = d.ID }))));
        }
        if (type == "home" || type == "Favourite")
        {
            WriteList("favourites", Language.Favourites, Language.NoFavourites,
                user.AllFavourites.OrderBy(f => f.Sequence ?? int.MaxValue).ThenBy(f => f.Name)
                    .Select(f => Tuple.Create(f.Name, Url.Action("Favourite", "Query", new { id = f.ID }))));
        }
    }

WriteLiteral("</div>\r\n");
        }

        /// <summary>One titled list of links (name, url); the empty text, when there is one, stands for an empty list.</summary>
        private void WriteList(string id, string title, string emptyText, IEnumerable<Tuple<string, string>> items)
        {
WriteLiteral("    <h2>");
Write(title);
WriteLiteral("</h2>\r\n    <ul id=\"");
WriteLiteral(id);
WriteLiteral("\">\r\n");
            var any = false;
            foreach (var item in items)
            {
                any = true;
WriteLiteral("        <li><a href=\"");
Write(item.Item2);
WriteLiteral("\">");
Write(item.Item1);
WriteLiteral("</a></li>\r\n");
            }
            if (!any && emptyText != null)
            {
WriteLiteral("        <li>");
Write(emptyText);
WriteLiteral("</li>\r\n");
            }
WriteLiteral("    </ul>\r\n");
        }
    }
}
#pragma warning restore 1591
