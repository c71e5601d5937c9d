using System.Web.Mvc;
using Shared.Web.Extensions;

namespace Dorlavex.Extensions
{
    /// <summary>
    /// The views' HTML helpers: the application's script and stylesheet bundles by name, and the disabled attribute.
    /// </summary>
    public static class HtmlExtensions
    {
        public const string SCRIPT_BUNDLE_PATH = "~/Content/js/bundles";
        public const string STYLESHEET_BUNDLE_PATH = "~/Content/css/bundles";

        public static MvcHtmlString RenderScriptBundle(this HtmlHelper html, string bundleName)
        {
            return html.BuildJavascriptScriptBundle(SCRIPT_BUNDLE_PATH, bundleName);
        }

        public static MvcHtmlString RenderStylesheetBundle(this HtmlHelper html, string bundleName)
        {
            return html.BuildStyleSheetScriptBundle(STYLESHEET_BUNDLE_PATH, bundleName);
        }

        public static MvcHtmlString Disable(this HtmlHelper html)
        {
            return new MvcHtmlString("disabled='disabled'");
        }

        public static MvcHtmlString DisableIf(this HtmlHelper html, bool condition)
        {
            return condition ? html.Disable() : new MvcHtmlString("");
        }
    }
}
