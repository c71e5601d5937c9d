#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.MultiLingual.LanguageResources;
    using Shared.Web.Extensions;

    /// <summary>
    /// Hosts the budgeting and forecasting app (HomeController.BF): the app's head and body markup as loaded, and the
    /// federated API address it calls, as the query page hands it on (window.FEDERATED_API_URL).
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Home/DatabaseBFLanding.cshtml")]
    public class _Page_Views_Home_DatabaseBFLanding_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.ViewModels.BFViewModel>
    {
        public _Page_Views_Home_DatabaseBFLanding_cshtml()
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
    ViewBag.Title = Language.BudgetingAndForecasting;

    DefineSection("stylesheets", () =>
    {
        Write(Html.Raw(Model.BFHead));
    });

    DefineSection("scripts", () =>
    {
WriteLiteral("    <script nonce=\"");
Write(Context.GetNonce());
WriteLiteral("\" type=\"text/javascript\">\r\n        window.FEDERATED_API_URL = \"");
Write(Html.Raw(HttpUtility.JavaScriptStringEncode(Model.FederatedApiUrl)));
WriteLiteral("\";\r\n    </script>\r\n");
    });

Write(Html.Raw(Model.BFBody));
WriteLiteral("\r\n");
        }
    }
}
#pragma warning restore 1591
