/*
 * Wraps each page that uses it in a full HTML document. The head gets fixed stylesheet bundles and
 * then the page's optional stylesheets section. The body gets a noscript warning, the page body
 * inside the layout block, its optional dialogs section, and fixed scripts before its optional
 * scripts section. Pages can therefore rely on the shared libraries, constants and language
 * resources being loaded before their own scripts run.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Mvc.Html;
    using Dorlavex;
    using Dorlavex.Extensions;
    using Dorlavex.MultiLingual.LanguageResources;
    using Shared.Extensions;
    using Shared.Web.Extensions;

    /// <summary>
    /// The layout every _ViewStart names: ViewBag.Title, the default stylesheet bundles and the page's "stylesheets"
    /// section in the head; the page body, its "dialogs" section, the default script bundles and its "scripts" section
    /// in the body, then the anti-forgery token its requests send.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Shared/_Layout.cshtml")]
    public class _Page_Views_Shared__Layout_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Page_Views_Shared__Layout_cshtml()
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
WriteLiteral("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n    <title>");
            // A null, empty or whitespace title falls back to the localized product name.
            if (string.IsNullOrWhiteSpace(ViewBag.Title))
            {
Write(Language.Dorlavex);
            }
            else
            {
Write(ViewBag.Title);
            }
WriteLiteral("</title>\r\n    ");
Write(Html.Partial("_Meta"));
WriteLiteral("    ");
Write(Html.RenderStylesheetBundle("bootstrap"));
WriteLiteral("\r\n    ");
Write(Html.RenderStylesheetBundle("dorlavex-js"));
WriteLiteral("\r\n    ");
Write(Html.RenderStylesheetBundle("dorlavex-ui"));
WriteLiteral("\r\n    ");
// Passing false makes each section optional: a page that defines none gets nothing written here.
Write(RenderSection("stylesheets", false));
WriteLiteral("\r\n    ");
Write(Html.Partial("_HeapAnalytics"));
WriteLiteral("\r\n</head>\r\n<body>\r\n    <noscript>\r\n        <h1>");
Write(Language.JavaScriptError);
WriteLiteral("</h1>\r\n        <p>");
Write(Language.PleaseEnableJavaScriptOrUseASupportedBrowser);
WriteLiteral("</p>\r\n    </noscript>\r\n    <div id=\"layout\" class=\"layout\">\r\n");
Write(RenderBody());
WriteLiteral("\r\n    </div>\r\n    ");
Write(RenderSection("dialogs", false));
WriteLiteral("\r\n    ");
Write(Html.RenderScriptBundle("libraries"));
WriteLiteral("\r\n    ");
Write(Html.ScriptTag("~/Home/ConstantsJS"));
WriteLiteral("\r\n    ");
// Whatever text GetCurrentCulture returns becomes the last path segment, so each culture requests
// its own resource script URL.
Write(Html.ScriptTag("~/Home/LangResources/" + LanguageHelper.GetCurrentCulture()));
WriteLiteral("\r\n    ");
Write(Html.RenderScriptBundle("dorlavex"));
WriteLiteral("\r\n    ");
Write(Html.RenderScriptBundle("dorlavex-ui"));
WriteLiteral("\r\n    ");
Write(Html.RenderScriptBundle("views-layout"));
WriteLiteral("\r\n    ");
// Rendered after every shared bundle so page scripts can use what those bundles define.
Write(RenderSection("scripts", false));
WriteLiteral("\r\n    ");
Write(Html.AntiForgeryToken());
WriteLiteral("\r\n    ");
Write(Html.Partial("_AntiForgery"));
WriteLiteral("\r\n</body>\r\n</html>");
        }
    }
}
#pragma warning restore 1591
