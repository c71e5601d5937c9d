#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The query debug page for one database (QueryController.Json, ViewBag.DatabaseID): a query's JSON, posted with the
    /// database's ID to Query/Debug, which answers with the debug result as JSON.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Query/Json.cshtml")]
    public class _Page_Views_Query_Json_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Page_Views_Query_Json_cshtml()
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
    ViewBag.Title = Language.Debug;

WriteLiteral("<h1>");
Write(Language.Debug);
WriteLiteral("</h1>\r\n<form id=\"queryJson\" method=\"post\" action=\"");
Write(Url.Action("Debug", "Query"));
WriteLiteral("\">\r\n    <input type=\"hidden\" name=\"databaseID\" value=\"");
Write(ViewBag.DatabaseID);
WriteLiteral("\" />\r\n    <p><label>");
Write(Language.Query);
WriteLiteral("<br /><textarea name=\"queryJson\" rows=\"20\" cols=\"100\"></textarea></label></p>\r\n    <button type=\"submit\">");
Write(Language.Run);
WriteLiteral("</button>\r\n</form>\r\n");
        }
    }
}
#pragma warning restore 1591
