/*
 * Renders a whole HTML document from a StandardViewModel with no layout. The head holds the title,
 * meta tags, stylesheets and external head markup, and the body holds a classed layout block with
 * an optional header, content and an optional footer. A StandardViewModelForRazorView adds its
 * partial to the content and its dialogs partial after the block, both bound to ViewSpecificModel.
 * An inline script publishes page properties and KeyValues as camel-cased JSON globals before any
 * script loads.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Mvc.Html;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using Dorlavex;
    using Dorlavex.Extensions;
    using Dorlavex.MultiLingual.LanguageResources;
    using Dorlavex.ViewModels;
    using Shared.Web.Extensions;

    /// <summary>
    /// The page host of StandardViewModel (error page, external views, dashboards, presentations, administration and CRM
    /// index pages...): the model's title, body and layout classes, its stylesheet and script bundles and content paths,
    /// the external assets, the header with the logo and the footer when switched on, and its KeyValues put into the
    /// page for its scripts (_PAGE_DATA, beside the page's properties in _PAGE_PROPERTIES). A StandardViewModelForRazorView
    /// brings its view-specific partial into the content and its dialogs partial after it, each with the view-specific model.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Shared/StandardView.cshtml")]
    public class _Page_Views_Shared_StandardView_cshtml : System.Web.Mvc.WebViewPage<StandardViewModel>
    {
        public _Page_Views_Shared_StandardView_cshtml()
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
            // Null because this page writes its own html, head and body; a layout would wrap a
            // second document around it.
            Layout = null;
            // Null for a plain StandardViewModel, which leaves the content block empty and skips
            // the dialogs partial.
            var razorView = Model as StandardViewModelForRazorView;
            // Shared by both JSON globals below so their names are camel-cased, for example
            // IsUserSignedIn becomes isUserSignedIn.
            var camelCase = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };

WriteLiteral("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n    <title>");
Write(Model.PageTitle ?? Language.Dorlavex);
WriteLiteral("</title>\r\n    ");
Write(Html.Partial("_Meta"));
            foreach (var bundle in Model.StylesheetBundleNames)
            {
WriteLiteral("    ");
Write(Html.RenderStylesheetBundle(bundle));
WriteLiteral("\r\n");
            }
            foreach (var path in Model.StylesheetContentPaths)
            {
WriteLiteral("    ");
Write(Html.StylesheetTag(path));
WriteLiteral("\r\n");
            }
WriteLiteral("    ");
Write(Html.Raw(Model.ExternalAssetsHeadHtml));
WriteLiteral("\r\n    ");
Write(Html.Partial("_HeapAnalytics"));
WriteLiteral("\r\n</head>\r\n<body class=\"");
Write(string.Join(" ", Model.BodyClasses));
WriteLiteral("\">\r\n    <div id=\"layout\" class=\"");
// The fixed layout class always comes first; with LayoutClasses of wide and dark the attribute
// reads layout wide dark.
Write(string.Join(" ", new[] { "layout" }.Concat(Model.LayoutClasses)));
WriteLiteral("\">\r\n");
            if (Model.IncludeHeader)
            {
WriteLiteral("        <header class=\"header\">\r\n");
                if (Model.IncludeLogo)
                {
WriteLiteral("            <a class=\"logo\" href=\"");
// Without an override the logo links to the application root, which Url.Content resolves from ~/
// to the site's virtual path.
Write(Url.Content(Model.ExternalViewLogoUrlOverride ?? "~/"));
WriteLiteral("\"><img src=\"");
// A blank or whitespace DynamicLogo falls back to the banner image the image helper picks for the
// model's Area.
Write(string.IsNullOrWhiteSpace(Model.DynamicLogo) ? Url.Images().BannerLogo(Model.Area) : Model.DynamicLogo);
WriteLiteral("\" /></a>\r\n");
                }
WriteLiteral("        </header>\r\n");
            }
WriteLiteral("        <div id=\"content\" class=\"content\">\r\n");
            if (razorView != null)
            {
Write(Html.Partial(razorView.ViewSpecificPartialViewName, razorView.ViewSpecificModel));
            }
WriteLiteral("\r\n        </div>\r\n");
            if (Model.IncludeFooter)
            {
WriteLiteral("        <footer class=\"footer\">");
Write(Html.Partial("_FooterContent"));
WriteLiteral("</footer>\r\n");
            }
WriteLiteral("    </div>\r\n");
            // A missing razorView makes the null-conditional yield null, so nothing is written;
            // otherwise the dialogs land outside the layout block, after the footer.
            if (!string.IsNullOrWhiteSpace(razorView?.ViewSpecificDialogsPartialName))
            {
Write(Html.Partial(razorView.ViewSpecificDialogsPartialName, razorView.ViewSpecificModel));
WriteLiteral("\r\n");
            }
WriteLiteral("    <script nonce=\"");
Write(System.Web.HttpContext.Current.GetNonce());
WriteLiteral("\">\r\n        ");
Write(Html.UnescapeHtmlForSafelyBootstrappedJsonStringFunction());
WriteLiteral("\r\n        var _PAGE_PROPERTIES = ");
// Only these listed members reach the page, camel-cased so Title becomes title and IsError becomes
// isError, with Area sent as its ToString text.
Write(Html.SafelyBootstrapJsonString(JsonConvert.SerializeObject(new
{
    Title = Model.PageTitle,
    Area = Model.Area.ToString(),
    Model.IsError,
    Model.IsUserSignedIn,
    Model.IsAdministration,
    Model.CurrentUser,
    Model.AppSettings,
    Model.AccessibleUsers,
    Model.DynamicLogo
}, Formatting.None, camelCase)));
WriteLiteral(";\r\n        var _PAGE_DATA = ");
Write(Html.SafelyBootstrapJsonString(JsonConvert.SerializeObject(Model.KeyValues, Formatting.None, camelCase)));
WriteLiteral(";\r\n    </script>\r\n    ");
Write(Html.Raw(Model.ExternalAssetsBodyHtml));
WriteLiteral("\r\n");
            // Library bundles, then loose script paths, then the page's bundles: classic scripts
            // run in document order, so later ones can use earlier ones and all find both globals
            // set.
            foreach (var bundle in Model.LibraryBundleNames)
            {
WriteLiteral("    ");
Write(Html.RenderScriptBundle(bundle));
WriteLiteral("\r\n");
            }
            foreach (var path in Model.ScriptContentPaths)
            {
WriteLiteral("    ");
Write(Html.ScriptTag(path));
WriteLiteral("\r\n");
            }
            foreach (var bundle in Model.ScriptBundleNames)
            {
WriteLiteral("    ");
Write(Html.RenderScriptBundle(bundle));
WriteLiteral("\r\n");
            }
WriteLiteral("    ");
Write(Html.AntiForgeryToken());
WriteLiteral("\r\n    ");
Write(Html.Partial("_AntiForgery"));
WriteLiteral("\r\n</body>\r\n</html>");
        }
    }
}
#pragma warning restore 1591
