/*
 * Renders a complete HTML page that acts as a layout. The head holds the title, a meta partial,
 * three stylesheet bundles, an optional styles section and an analytics partial. The body depends
 * on ViewBag flags. IsException shows an environment error with exception text and server,
 * database and identity values. IsError shows an error panel with optional contact markup, an
 * optional image that may be linked, a filler and a footer partial. Otherwise the content page's
 * body is written after a noscript notice. Every branch then ends with the script bundle, the
 * optional scripts section and an inline tooltip script, so the caller must fill the ViewBag
 * values it needs before the view runs.
 */
namespace ASP
{
    using System;
    using System.Dynamic;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc.Html;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    using Microsoft.CSharp.RuntimeBinder;
    using Dorlavex;
    using Dorlavex.Cloud;
    using Dorlavex.Extensions;
    using Dorlavex.Identity;
    using Dorlavex.Models;
    using Dorlavex.MultiLingual.LanguageResources;
    using Shared.Web.Extensions;

    /// <summary>
    /// Page class for the shared splash layout; its model type is dynamic, and everything it shows
    /// comes from ViewBag, localized resources, URL helpers and partials rather than from a model.
    /// </summary>
    public class _Page_Views_Shared__Splash_cshtml: System.Web.Mvc.WebViewPage<dynamic>
    {

        /// <summary>
        /// Typed access to the running application object; the cast throws InvalidCastException if
        /// Context.ApplicationInstance is not a global_asax.
        /// </summary>
        protected global_asax ApplicationInstance
        {
            get
            {
                return ((global_asax)(Context.ApplicationInstance));
            }
        }

        /// <summary>
        /// Writes the whole document in one pass, in output order; literal markup and computed
        /// values are interleaved, so moving any Write or WriteLiteral moves that text in the
        /// resulting HTML.
        /// </summary>
        public override void Execute()
        {


WriteLiteral("\r\n");

            
            #line 2 "..\..\Views\Shared\_Splash.cshtml"
  
    // Setting Layout to null keeps any default layout from wrapping this page, so this view writes
    // the full document, doctype included, by itself.
    Layout = null;

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n<!DOCTYPE html>\r\n<html>\r\n<head>\r\n    <title>");

            
            #line 7 "..\..\Views\Shared\_Splash.cshtml"
// Localized title text; Write HTML-encodes it, so characters such as ampersands are escaped in the
// title.
Write(Dorlavex.MultiLingual.LanguageResources.Language.Dorlavex);

            
            #line default
            #line hidden
WriteLiteral("</title>\r\n");

WriteLiteral("    ");

            
            #line 8 "..\..\Views\Shared\_Splash.cshtml"
    
            
            #line default
            #line hidden
            
            #line 8 "..\..\Views\Shared\_Splash.cshtml"
Write(Html.Partial("_Meta"));

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

WriteLiteral("    ");

            
            #line 10 "..\..\Views\Shared\_Splash.cshtml"
             
            
            #line default
            #line hidden
            
            #line 10 "..\..\Views\Shared\_Splash.cshtml"
// Stylesheets are emitted in this order, and for rules of equal specificity the later bundle, and
// then the styles section, wins in the CSS cascade.
Write(Html.RenderStylesheetBundle("bootstrap"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 11 "..\..\Views\Shared\_Splash.cshtml"
            
            
            #line default
            #line hidden
            
            #line 11 "..\..\Views\Shared\_Splash.cshtml"
Write(Html.RenderStylesheetBundle("dorlavex-js"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 12 "..\..\Views\Shared\_Splash.cshtml"
            
            
            #line default
            #line hidden
            
            #line 12 "..\..\Views\Shared\_Splash.cshtml"
Write(Html.RenderStylesheetBundle("dorlavex-ui"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 13 "..\..\Views\Shared\_Splash.cshtml"
            
            
            #line default
            #line hidden
            
            #line 13 "..\..\Views\Shared\_Splash.cshtml"
// Optional section: the false argument means a content page that does not define "styles" renders
// nothing here instead of throwing.
Write(RenderSection("styles", false));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 14 "..\..\Views\Shared\_Splash.cshtml"
            
            
            #line default
            #line hidden
            
            #line 14 "..\..\Views\Shared\_Splash.cshtml"
Write(Html.Partial("_HeapAnalytics"));

            
            #line default
            #line hidden
WriteLiteral("\r\n</head>\r\n<body>\r\n");

            
            #line 17 "..\..\Views\Shared\_Splash.cshtml"
      
        // IsException is tested before IsError, so when both are set the exception view wins; a
        // missing ViewBag entry reads as null and "?? false" treats it as not set.
        if (ViewBag.IsException ?? false)
        {
            RenderBody(); // not written: a layout must take up its body

            
            #line default
            #line hidden
WriteLiteral("        <div");

WriteLiteral(" style=\"margin: 10px;\"");

WriteLiteral(">\r\n            <h1>Environment Error</h1>\r\n            <p>");

            
            #line 21 "..\..\Views\Shared\_Splash.cshtml"
          // Exception and InnerException are whatever the caller stored in ViewBag; Write
          // HTML-encodes them, so tags inside a message appear as text, and a null entry writes an
          // empty paragraph.
          Write(ViewBag.Exception);

            
            #line default
            #line hidden
WriteLiteral("</p>\r\n            <p>");

            
            #line 22 "..\..\Views\Shared\_Splash.cshtml"
          Write(ViewBag.InnerException);

            
            #line default
            #line hidden
WriteLiteral("</p>\r\n            <p><b>");

            
            #line 23 "..\..\Views\Shared\_Splash.cshtml"
             Write(Dorlavex.MultiLingual.LanguageResources.Language.Server);

            
            #line default
            #line hidden
WriteLiteral(":</b> ");

            
            #line 23 "..\..\Views\Shared\_Splash.cshtml"
                                                                             // Server, Database, Identity and Username come from
                                                                             // ViewBag and follow localized labels; each value is
                                                                             // encoded, and a missing one leaves the label with
                                                                             // nothing after it.
                                                                             Write(ViewBag.Server);

            
            #line default
            #line hidden
WriteLiteral("</p>\r\n            <p><b>");

            
            #line 24 "..\..\Views\Shared\_Splash.cshtml"
             Write(Dorlavex.MultiLingual.LanguageResources.Language.Database);

            
            #line default
            #line hidden
WriteLiteral(":</b> ");

            
            #line 24 "..\..\Views\Shared\_Splash.cshtml"
                                                                               Write(ViewBag.Database);

            
            #line default
            #line hidden
WriteLiteral("</p>\r\n            <p><b>");

            
            #line 25 "..\..\Views\Shared\_Splash.cshtml"
             Write(Dorlavex.MultiLingual.LanguageResources.Language.IISIdentity);

            
            #line default
            #line hidden
WriteLiteral(":</b> ");

            
            #line 25 "..\..\Views\Shared\_Splash.cshtml"
                                                                                 Write(ViewBag.Identity);

            
            #line default
            #line hidden
WriteLiteral("</p>\r\n            <p><b>");

            
            #line 26 "..\..\Views\Shared\_Splash.cshtml"
             Write(Dorlavex.MultiLingual.LanguageResources.Language.SQLIdentity);

            
            #line default
            #line hidden
WriteLiteral(":</b> ");

            
            #line 26 "..\..\Views\Shared\_Splash.cshtml"
                                                                                Write(ViewBag.Username);

            
            #line default
            #line hidden
WriteLiteral("</p>\r\n        </div>\r\n");

            
            #line 28 "..\..\Views\Shared\_Splash.cshtml"
    }
    else if (ViewBag.IsError ?? false)
    {
        RenderBody(); // not written

            
            #line default
            #line hidden
WriteLiteral("        <div");

WriteLiteral(" class=\"main\"");

WriteLiteral(" id=\"signIn\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"main-content\"");

WriteLiteral(">\r\n                <img");

            
            #line 32 "..\..\Views\Shared\_Splash.cshtml"
// WriteAttribute builds src from a single value part; if the logo URL is null the whole attribute
// is left out, and the false flag marks the value as not literal, so it is HTML-encoded.
WriteAttribute("src", Tuple.Create(" src=\"", 1130), Tuple.Create("\"", 1162)
            
            #line 32 "..\..\Views\Shared\_Splash.cshtml"
, Tuple.Create(Tuple.Create("", 1136), Tuple.Create<System.Object, System.Int32>(Url.Images().SignInLogo()
            
            #line default
            #line hidden
, 1136), false)
);

WriteLiteral(" id=\"imgDorlavexBrand\"");

// The noscript block is shown only when the browser has scripting disabled, warning that the page
// needs JavaScript.
WriteLiteral(" />\r\n                <noscript>\r\n                    <h1>");

            
            #line 34 "..\..\Views\Shared\_Splash.cshtml"
                   Write(Dorlavex.MultiLingual.LanguageResources.Language.JavaScriptError);

            
            #line default
            #line hidden
WriteLiteral("</h1>\r\n                    <p>");

            
            #line 35 "..\..\Views\Shared\_Splash.cshtml"
                  Write(Dorlavex.MultiLingual.LanguageResources.Language.PleaseEnableJavaScriptOrUseASupportedBrowser);

            
            #line default
            #line hidden
WriteLiteral("</p>\r\n                </noscript>\r\n                <h3>");

            
            #line 37 "..\..\Views\Shared\_Splash.cshtml"
               // The error message is encoded by Write, unlike the contact information written
               // below it.
               Write(ViewBag.Error);

            
            #line default
            #line hidden
WriteLiteral("</h3>\r\n");

            
            #line 38 "..\..\Views\Shared\_Splash.cshtml"
                
                // IsNullOrEmpty lets a whitespace-only value through, which writes a paragraph
                // with no visible text; the image checks below use IsNullOrWhiteSpace instead.
                if (!string.IsNullOrEmpty(ViewBag.ContactInformation))
                {

            
            #line default
            #line hidden
WriteLiteral("                    <p>");

            
            #line 40 "..\..\Views\Shared\_Splash.cshtml"
                  // Html.Raw skips encoding, so ContactInformation is emitted as markup; for
                  // example, an anchor tag in it renders as a working link.
                  Write(Html.Raw(ViewBag.ContactInformation));

            
            #line default
            #line hidden
WriteLiteral("</p>\r\n");

            
            #line 41 "..\..\Views\Shared\_Splash.cshtml"
                }

            
            #line default
            #line hidden
WriteLiteral("                ");

            
            #line 43 "..\..\Views\Shared\_Splash.cshtml"
                 // The image block appears only when an image URL is present; a target URL without
                 // an image URL shows nothing at all.
                 if (!string.IsNullOrWhiteSpace(ViewBag.ErrorImageURL))
                {

            
            #line default
            #line hidden
WriteLiteral("                    <div>\r\n");

            
            #line 44 "..\..\Views\Shared\_Splash.cshtml"
                    // Without a target URL the image is shown plain; with one it is wrapped in a
                    // link that opens in a new tab.
                    if (string.IsNullOrWhiteSpace(ViewBag.ErrorTargetURL))
                    {

            
            #line default
            #line hidden
WriteLiteral("                            <img");

// Url.Content resolves an app-relative path such as ~/img/e.png against the application root,
// giving /app/img/e.png when the site is hosted under /app; absolute URLs pass through unchanged.
WriteAttribute("src", Tuple.Create(" src=\"", 1861), Tuple.Create("\"", 1889)
             
            #line 45 "..\..\Views\Shared\_Splash.cshtml"
, Tuple.Create(Tuple.Create("", 1867), Tuple.Create<System.Object, System.Int32>(Url.Content(ViewBag.ErrorImageURL)
            
            #line default
            #line hidden
, 1867), false)
);

WriteLiteral(" />\r\n");

            
            #line 46 "..\..\Views\Shared\_Splash.cshtml"
                    }
                    else
                    {

            
            #line default
            #line hidden
WriteLiteral("                            <a");

// The link target goes through the same Url.Content resolution as the image, so both accept either
// app-relative or absolute URLs.
WriteAttribute("href", Tuple.Create(" href=\"", 2009), Tuple.Create("\"", 2039)
             
            #line 49 "..\..\Views\Shared\_Splash.cshtml"
  , Tuple.Create(Tuple.Create("", 2016), Tuple.Create<System.Object, System.Int32>(Url.Content(ViewBag.ErrorTargetURL)
            
            #line default
            #line hidden
, 2016), false)
);

WriteLiteral(" target=\"_blank\"");

WriteLiteral(">\r\n                                <img");

WriteAttribute("src", Tuple.Create(" src=\"", 2095), Tuple.Create("\"", 2123)
             
            #line 50 "..\..\Views\Shared\_Splash.cshtml"
, Tuple.Create(Tuple.Create("", 2101), Tuple.Create<System.Object, System.Int32>(Url.Content(ViewBag.ErrorImageURL)
            
            #line default
            #line hidden
, 2101), false)
);

WriteLiteral(" />\r\n                            </a>\r\n");

            
            #line 52 "..\..\Views\Shared\_Splash.cshtml"
                    }

            
            #line default
            #line hidden
WriteLiteral("                    </div>\r\n");

            
            #line 53 "..\..\Views\Shared\_Splash.cshtml"
                }

            
            #line default
            #line hidden
WriteLiteral("            </div>\r\n        </div>\r\n");

            
            #line 57 "..\..\Views\Shared\_Splash.cshtml"
        

            
            #line default
            #line hidden
// The filler and footer are written only in the IsError branch, after the error panel has closed.
WriteLiteral("        <div");

WriteLiteral(" class=\"marketing-panel-filler\"");

WriteLiteral(" id=\"signIn\"");

WriteLiteral(">\r\n        </div>\r\n");

            
            #line 59 "..\..\Views\Shared\_Splash.cshtml"
            
            #line default
            #line hidden
WriteLiteral("        <div");

WriteLiteral(" class=\"footer\"");

WriteLiteral(" id=\"signIn\"");

WriteLiteral(">\r\n");

WriteLiteral("           ");

            
            #line 60 "..\..\Views\Shared\_Splash.cshtml"
      // The footer markup comes from the _FooterContent partial, rendered with this page's view
      // context.
      Write(Html.Partial("_FooterContent"));

            
            #line default
            #line hidden
WriteLiteral("\r\n        </div>\r\n");

            
            #line 62 "..\..\Views\Shared\_Splash.cshtml"
    }
    else
    {

            
            #line default
            #line hidden
// Default branch: with scripting enabled the visitor sees only the content page's body; without it
// the banner logo and localized notice appear above that body.
WriteLiteral("        <noscript>\r\n            <img");

WriteAttribute("src", Tuple.Create(" src=\"", 2509), Tuple.Create("\"", 2541)
             
            #line 66 "..\..\Views\Shared\_Splash.cshtml"
, Tuple.Create(Tuple.Create("", 2515), Tuple.Create<System.Object, System.Int32>(Url.Images().BannerLogo()
            
            #line default
            #line hidden
, 2515), false)
);

WriteLiteral(" />\r\n            <h1>");

            
            #line 67 "..\..\Views\Shared\_Splash.cshtml"
           Write(Dorlavex.MultiLingual.LanguageResources.Language.JavaScriptError);

            
            #line default
            #line hidden
WriteLiteral("</h1>\r\n            <p>");

            
            #line 68 "..\..\Views\Shared\_Splash.cshtml"
          Write(Dorlavex.MultiLingual.LanguageResources.Language.PleaseEnableJavaScriptOrUseASupportedBrowser);

            
            #line default
            #line hidden
WriteLiteral("</p>\r\n        </noscript>\r\n");

            
            #line 70 "..\..\Views\Shared\_Splash.cshtml"
        
            
            #line default
            #line hidden
            
            #line 70 "..\..\Views\Shared\_Splash.cshtml"
   // The body is written only in this branch. The exception and error branches skip the content
   // page's body entirely (they take it up without writing it), while its sections can still render.
   Write(RenderBody());

            
            #line default
            #line hidden
            
            #line 70 "..\..\Views\Shared\_Splash.cshtml"
                    
    }

            
            #line default
            #line hidden
// From here on the output is shared by all three branches, so scripts load whichever body was
// chosen.
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 73 "..\..\Views\Shared\_Splash.cshtml"
// The script bundle follows the body, so scripts that look up page elements find them already
// parsed.
Write(Html.RenderScriptBundle("libraries"));

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

WriteLiteral("    ");

            
            #line 75 "..\..\Views\Shared\_Splash.cshtml"
// Optional scripts section from the content page, placed after the bundle so it can use anything
// the bundle defines; omitting it writes nothing.
Write(RenderSection("scripts", false));

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n    <script");

// The nonce attribute carries the request's GetNonce value, which lets a Content-Security-Policy
// listing the same nonce allow this inline script.
WriteAttribute("nonce", Tuple.Create(" nonce=\"", 2819), Tuple.Create("\"", 2858)
            
            #line 77 "..\..\Views\Shared\_Splash.cshtml"
, Tuple.Create(Tuple.Create("", 2827), Tuple.Create<System.Object, System.Int32>(System.Web.HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 2827), false)
);

WriteLiteral(" type=\"text/javascript\"");

// Initializes tooltips on every element marked data-toggle="tooltip"; $ and its tooltip method
// must already be loaded by the bundle or scripts section above, or this script fails in the
// browser.
WriteLiteral(">\r\n        $('[data-toggle=\"tooltip\"]').tooltip();\r\n    </script>\r\n</body>\r\n</html>");

        }
    }
}
#pragma warning restore 1591
