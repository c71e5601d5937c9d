#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.MultiLingual.LanguageResources;
    using Shared.Web.Extensions;

    /// <summary>
    /// Hosts the financial statements app's home (FS area, HomeController.Index): the app's body markup as loaded, then
    /// the app started with the user and settings its model carries (bootstrapFSApp, as the database landing page
    /// starts the same app), and the running version. The area has no view-start, so the page names the layout.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/fs/Views/Home/FSHome.cshtml")]
    public class _Page_Areas_fs_Views_Home_FSHome_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.ViewModels.FSHomeViewModel>
    {
        public _Page_Areas_fs_Views_Home_FSHome_cshtml()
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
    ViewBag.Title = Language.FinancialStatements;

    DefineSection("scripts", () =>
    {
Write(Html.Raw(Model.Body));
WriteLiteral("\r\n    <script nonce=\"");
Write(Context.GetNonce());
WriteLiteral("\" type=\"text/javascript\">\r\n        ");
Write(Html.UnescapeHtmlForSafelyBootstrappedJsonStringFunction());
WriteLiteral(";\r\n    </script>\r\n    <script nonce=\"");
Write(Context.GetNonce());
WriteLiteral("\" type=\"module\">\r\n        bootstrapFSApp({\r\n            user: ");
Write(Html.SafelyBootstrapJsonString(Model.UserJson));
WriteLiteral(",\r\n            settings: ");
Write(Html.SafelyBootstrapJsonString(Model.SettingsJson));
WriteLiteral(",\r\n        });\r\n    </script>\r\n");
    });

WriteLiteral("<div id=\"root\"></div>\r\n<p class=\"version\">");
Write(Language.Version);
WriteLiteral(" ");
Write(Dorlavex.AssemblyVersion.versionString);
WriteLiteral("</p>\r\n");
        }
    }
}
#pragma warning restore 1591
