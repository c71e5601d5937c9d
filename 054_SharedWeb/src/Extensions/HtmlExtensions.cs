/*
 * Razor helpers that render script and stylesheet tags, Vite hot-reload bootstrap scripts, hide
 * attributes and HTML-escaped JSON bootstrapping. The bundle builders choose a path and delegate
 * to ScriptTag or StylesheetTag. Those resolve the URL and append a cache-busting query: an MD5 of
 * the file for /Content/ URLs, otherwise the executing assembly's creation time.
 * SafelyBootstrapJsonString output calls the function emitted by
 * UnescapeHtmlForSafelyBootstrappedJsonStringFunction, so a page using it must render both.
 * Several helpers read HttpContext.Current and so need a live request.
 */
using Dorlavex.Master.Values;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Mvc;
using Shared.Web.App;

namespace Shared.Web.Extensions
{
    public static class HtmlExtensions
    {
        /// <summary>
        /// Builds the Javascript bundle tag
        /// </summary>
        /// <param name="html"></param>
        /// <param name="bundlePath"></param>
        /// <param name="bundleName"></param>
        /// <param name="isDebug"></param>
        /// <returns></returns>
        public static MvcHtmlString BuildJavascriptScriptBundle(this HtmlHelper html, string bundlePath, string bundleName, bool isDebug = false)
        {
            // Names containing "-js2" are rendered as ES modules. With hot reload on, the path is
            // moved from the bundles folder to the js2 entry-point folder on the Vite server and
            // the suffix is dropped; otherwise it is bundleName.min.js under bundlePath with the
            // suffix kept.
            if (bundleName.Contains("-js2"))
            {
                var link = HotReloadJs2.Enabled() ? Path.Combine(bundlePath.Replace("Content/js/bundles", "Content/js2/bundle-entrypoints").Replace("~", HotReloadJs2.VITE_SERVER_URL), bundleName.Replace("-js2", "")) : Path.Combine(bundlePath, $"{bundleName}.min.js");
                return html.ScriptTag(link, null, false, true);
            }
            else if (isDebug)
            {
                var stringbuilder = new StringBuilder();

                // Debug mode reads bundleName.manifest, one app-relative path per line, and emits
                // one unminified script per line. IsDebug true skips version parameters, and a
                // missing manifest throws from File.ReadAllLines.
                foreach (var filePath in File.ReadAllLines(HttpContext.Current.Server.MapPath(Path.Combine(bundlePath, bundleName + ".manifest"))))
                {
                    var unminifiedContentPath = $"~/{filePath}";
                    stringbuilder.AppendLine(html.ScriptTag(unminifiedContentPath, null, true).ToString());
                }

                return new MvcHtmlString(stringbuilder.ToString());
            }
            else
            {
                // Release mode emits the single minified file, which ScriptTag versions with an
                // md5 or d parameter.
                var contentPath = Path.Combine(bundlePath, $"{bundleName}.min.js");
                return html.ScriptTag(contentPath);
            }
        }

        public static MvcHtmlString BuildViteHotReloadScripts(this HtmlHelper html)
        {
            // GetNonce caches the value in HttpContext.Items, so this inline module carries the
            // same nonce as any other tag rendered in this request.
            var nonce = HttpContext.Current.GetNonce();
            var stringbuilder = new StringBuilder();

            // Doubled braces are literal braces in the interpolated string; this preamble is
            // emitted ahead of the @vite/client tag.
            stringbuilder.AppendLine(
$@"<script nonce=""{nonce}"" type=""module"">
import RefreshRuntime from '{HotReloadJs2.VITE_SERVER_URL}/@react-refresh'
RefreshRuntime.injectIntoGlobalHook(window)
window.$RefreshReg$ = () => {{ }}
window.$RefreshSig$ = () => (type) => type
window.__vite_plugin_react_preamble_installed__ = true
</script>");

            // A URL without ~ passes through GenerateContentUrl unchanged and does not start with
            // /Content/, so ScriptTag adds the d timestamp parameter here.
            stringbuilder.AppendLine(html.ScriptTag(HotReloadJs2.VITE_SERVER_URL + "/@vite/client", null, false, true).ToString());

            return new MvcHtmlString(stringbuilder.ToString());
        }

        /// <summary>
        /// Builds the instance scriptsheet bundle.
        /// </summary>
        /// <param name="html">The HTML.</param>
        /// <param name="bundlePath">The bundle path.</param>
        /// <param name="bundleName">Name of the bundle.</param>
        /// <returns></returns>
        public static MvcHtmlString BuildStyleSheetScriptBundle(this HtmlHelper html, string bundlePath, string bundleName)
        {
            // StylesheetTag always adds an MD5 of the file, so the .css must exist on disk or
            // File.OpenRead throws.
            var contentPath = Path.Combine(bundlePath, $"{bundleName}.css");
            return html.StylesheetTag(contentPath);
        }

        public static MvcHtmlString Hide(this HtmlHelper Html)
        {
            // Returns attribute text, to be written inside an element's opening tag.
            return new MvcHtmlString("style='display:none;'");
        }

        public static MvcHtmlString HideIf(this HtmlHelper Html, bool condition)
        {
            // False yields an empty string, leaving the markup unchanged.
            return condition ? Html.Hide() : new MvcHtmlString("");
        }

        public static IHtmlString SafelyBootstrapJsonString(this HtmlHelper htmlHelper, string json)
        {
            // The result sits inside a double-quoted JavaScript literal, where a raw newline would
            // end the string, so it is rejected rather than escaped.
            if (json.Contains("\n"))
            {
                throw new ArgumentException($"Cannot contain new line characters", nameof(json));
            }

            // Backslashes are doubled before quotes gain their backslash, so the added ones are
            // not doubled again; SecurityElement.Escape then turns & < > " ' into entities. E.g.
            // {"a":"<b>"} becomes {\&quot;a\&quot;:\&quot;&lt;b&gt;\&quot;}: JavaScript drops each
            // backslash before &, and the page-side function restores {"a":"<b>"} before
            // JSON.parse.
            var escapedJsonString = SecurityElement.Escape(json.Replace(@"\", @"\\").Replace("\"", @"\"""));

            return new HtmlString($@"JSON.parse(_unescapeHtmlForSafelyBootstrappedJsonString(""{escapedJsonString}""))");
        }

        /// <summary>
        /// Safelies the bootstrapping javascript string Unescape HTML function.
        /// </summary>
        /// <param name="htmlHelper">The HTML helper.</param>
        /// <returns></returns>
        public static IHtmlString UnescapeHtmlForSafelyBootstrappedJsonStringFunction(this HtmlHelper htmlHelper)
        {
            // Bare JavaScript with no script element around it, so the caller must place it inside
            // one. It maps the five entities SecurityElement.Escape produces back to their
            // characters.
            var script = $@"
            var _htmlUnescapes = {{
                '&amp;': '&',
                '&lt;': '<',
                '&gt;': '>',
                '&quot;': '""',
                '&apos;': ""'""
            }};

            function _unescapeHtmlChar(char) {{
                return _htmlUnescapes[char];
            }}

            function _unescapeHtmlForSafelyBootstrappedJsonString(escapedString) {{
                var htmlUnescapes,
                    reEscapedHtml;

                reEscapedHtml = /&(?:amp|lt|gt|quot|apos);/g;

                return escapedString.replace(reEscapedHtml, _unescapeHtmlChar);
            }}";

            return new HtmlString(script);
        }

        /// <summary>
        /// Provides a MD5 has for the given file path.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        private static string MD5ForFile(string filePath)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(filePath))
                {
                    var hash = md5.ComputeHash(stream);
                    // The value changes only when the file's bytes change, which is what lets the
                    // md5 parameter bust caches.
                    return HttpServerUtility.UrlTokenEncode(hash).ToLower();
                }
            }
        }

        /// <summary>
        /// Parameters to string.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private static string ParameterString(Dictionary<string, string> parameters)
        {
            // Keys and values are joined as given, without URL encoding, e.g. {md5: x} gives
            // "?md5=x"; null or empty gives "".
            return parameters != null && parameters.Any()
                ? "?" + string.Join("&", parameters.Select(keyValue => keyValue.Key + "=" + keyValue.Value))
                : "";
        }

        public static MvcHtmlString ScriptTag(this HtmlHelper html, string contentPath,
            Dictionary<string, string> parameters = null,
            bool IsDebug = false, bool isEsmModule = false)
        {
            var tag = new TagBuilder("script")
            {
                Attributes = { ["type"] = isEsmModule ? "module" : "text/javascript" }
            };

            // GenerateContentUrl resolves a leading ~ against the application root; other paths
            // come back as they were.
            var url = UrlHelper.GenerateContentUrl(contentPath, html.ViewContext.HttpContext);

            parameters = parameters ?? new Dictionary<string, string>();
            if (!IsDebug)
            {
                // The test is on the resolved URL, so an app under a virtual directory, or an
                // absolute URL, gets d instead of md5. A /Content/ URL that already has an md5
                // parameter also falls to the else branch and gains d.
                if (url.StartsWith("/Content/", StringComparison.Ordinal) &&
                    !parameters.ContainsKey("md5"))
                {
                    // MapPath needs the app-relative contentPath, and a missing file throws from
                    // File.OpenRead.
                    parameters["md5"] = MD5ForFile(HttpContext.Current.Server.MapPath(contentPath));
                }
                else
                {
                    // The assembly creation time is formatted yyyyMMddHHmm, so it changes at most
                    // once a minute and only when the assembly file is replaced.
                    parameters["d"] = File.GetCreationTime(Assembly.GetExecutingAssembly().Location).ToString("yyyyMMddHHmm");
                }
            }

            url += ParameterString(parameters);
            tag.Attributes["src"] = url;
            return new MvcHtmlString(tag.ToString());
        }

        /// <summary>
        /// Renders the link HTML tag for a stylesheet.
        /// </summary>
        /// <param name="html"></param>
        /// <param name="contentPath">The content path.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public static MvcHtmlString StylesheetTag(this HtmlHelper html, string contentPath, Dictionary<string, string> parameters = null)
        {
            var tag = new TagBuilder("link")
            {
                Attributes = { ["type"] = "text/css", ["rel"] = "stylesheet" }
            };

            var url = UrlHelper.GenerateContentUrl(contentPath, html.ViewContext.HttpContext);

            parameters = parameters ?? new Dictionary<string, string>();
            if (!parameters.ContainsKey("md5"))
            {
                parameters["md5"] = MD5ForFile(HttpContext.Current.Server.MapPath(contentPath));
            }

            url += ParameterString(parameters);
            tag.Attributes["href"] = url;
            return new MvcHtmlString(tag.ToString());
        }
    }
}
