#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// A database's streams with the first and last dates of their data (HomeController.Information, a partial): one row
    /// of the action's table (Stream, Min, Max) a line; a stream with no data has empty dates.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Home/Information.cshtml")]
    public class _Page_Views_Home_Information_cshtml : System.Web.Mvc.WebViewPage<DataTable>
    {
        public _Page_Views_Home_Information_cshtml()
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
WriteLiteral("<table class=\"table information\">\r\n    <thead><tr><th>");
Write(Language.GetValueOrDefault("Stream"));
WriteLiteral("</th><th>");
Write(Language.Min);
WriteLiteral("</th><th>");
Write(Language.Max);
WriteLiteral("</th></tr></thead>\r\n    <tbody>\r\n");
            foreach (DataRow row in Model.Rows)
            {
WriteLiteral("        <tr><td>");
Write(row["Stream"]);
WriteLiteral("</td><td>");
Write(row["Min"]);
WriteLiteral("</td><td>");
Write(row["Max"]);
WriteLiteral("</td></tr>\r\n");
            }
WriteLiteral("    </tbody>\r\n</table>\r\n");
        }
    }
}
#pragma warning restore 1591
