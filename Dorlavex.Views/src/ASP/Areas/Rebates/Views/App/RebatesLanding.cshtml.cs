#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.MultiLingual.LanguageResources;
    using Shared.Web.Extensions;

    /// <summary>
    /// Hosts the rebates app (Rebates area, AppController): the app's head and body markup as loaded, the values its
    /// model carries for the app (the user and the feature flags as JSON, the main application's address and version)
    /// as page globals in the form the query page bootstraps its values, and the running version. The area has no
    /// view-start, so the page names the layout.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Rebates/Views/App/RebatesLanding.cshtml")]
    public class _Page_Areas_Rebates_Views_App_RebatesLanding_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.ViewModels.RebatesAppViewModel>
    {
        public _Page_Areas_Rebates_Views_App_RebatesLanding_cshtml()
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
    Layout = "~/Views/Shared/_Layout.cshtml";
    ViewBag.Title = Model.PageTitle;

    DefineSection("stylesheets", () =>
    {
        Write(Html.Raw(Model.Head));
    });

    DefineSection("scripts", () =>
    {
WriteLiteral("    <script nonce=\"");
Write(Context.GetNonce());
WriteLiteral("\" type=\"text/javascript\">\r\n        ");
Write(Html.UnescapeHtmlForSafelyBootstrappedJsonStringFunction());
WriteLiteral(";\r\n        var USER = ");
Write(Html.SafelyBootstrapJsonString(Model.UserJson));
WriteLiteral(";\r\n        var FEATURE_FLAGS = ");
Write(Html.SafelyBootstrapJsonString(Model.FeatureFlags));
WriteLiteral(";\r\n        var DORLAVEX_URL = \"");
Write(Html.Raw(HttpUtility.JavaScriptStringEncode(Model.DorlavexUrl)));
WriteLiteral("\";\r\n        var DORLAVEX_VERSION = \"");
Write(Html.Raw(HttpUtility.JavaScriptStringEncode(Model.DorlavexVersion)));
WriteLiteral("\";\r\n    </script>\r\n");
Write(Html.Raw(Model.Body));
WriteLiteral("\r\n");
    });

WriteLiteral("<div id=\"root\"></div>\r\n<p class=\"version\">");
Write(Language.Version);
WriteLiteral(" ");
Write(Model.DorlavexVersion);
WriteLiteral("</p>\r\n");
        }
    }
}
#pragma warning restore 1591
