#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Shared.Web.Extensions;

    /// <summary>
    /// Hosts the analytics app for one database (AnalyticsController.Database): the database's title as page title and
    /// header, the app's head and body markup as loaded, and the federated API address it calls (window.FEDERATED_API_URL,
    /// as the query page hands it on).
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Analytics/Index.cshtml")]
    public class _Page_Views_Analytics_Index_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.ViewModels.AnalyticsAppViewModel>
    {
        public _Page_Views_Analytics_Index_cshtml()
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
    ViewBag.Title = Model.PageTitle;
    ViewBag.Header = Model.PageHeader;

    DefineSection("stylesheets", () =>
    {
        Write(Html.Raw(Model.Head));
    });

    DefineSection("scripts", () =>
    {
WriteLiteral("    <script nonce=\"");
Write(Context.GetNonce());
WriteLiteral("\" type=\"text/javascript\">\r\n        window.FEDERATED_API_URL = \"");
Write(Html.Raw(HttpUtility.JavaScriptStringEncode(Model.FederatedApiUrl)));
WriteLiteral("\";\r\n    </script>\r\n");
    });

Write(Html.Raw(Model.Body));
WriteLiteral("\r\n");
        }
    }
}
#pragma warning restore 1591
