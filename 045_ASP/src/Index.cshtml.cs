/*
 * Writes the dashboard page's content. It fetches the master instance, its current user, the
 * request's app context and a legacy profile object built from those three. It then writes one
 * nonce-tagged inline script that defines the base URL, DASHBOARD_JSON, PROFILE, SYSTEMSETTINGS
 * and DATE_FORMATS globals. Template markup, script bundles in a fixed order and optional raw body
 * markup follow. It writes no html, head or body element of its own. The inline script must stay
 * ahead of every bundle: classic scripts run in document order, so its globals already exist when
 * any later script starts.
 */
namespace ASP {
    using System;
    
    
    #line 1 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
    
    #line default
    #line hidden
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Script.Serialization;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    
    #line 3 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
    using Dorlavex.Models.Master;
    
    #line default
    #line hidden
    
    #line 5 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
    using Dorlavex.Extensions;
    
    #line default
    #line hidden
    
    #line 7 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
    
    #line default
    #line hidden
    using System.Web.Optimization;
    using Dorlavex.Models.Master.UserPartials;
    
    #line 10 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
    using Dorlavex.MultiLingual.LanguageResources;
    
    #line default
    #line hidden
    using Shared.Extensions;
    
    #line 8 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
    using Dorlavex.Models;
    
    #line default
    #line hidden
    
    #line 2 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
    using Dorlavex.ViewModels;
    
    #line default
    #line hidden
    
    #line 9 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
    using Shared.Web.Extensions;
    
    #line default
    #line hidden
    using Shared.Web.Infrastructure;
    
    #line 4 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
    using System.Security.Cryptography;
    
    #line default
    #line hidden
    
    /// <summary>
    /// View class whose Model is a DashboardViewModel; Execute reads only DashboardJson and
    /// FsAppAssets from the model.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class _Page_Views_Dashboard__Index_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.ViewModels.DashboardViewModel> {
        
        #line hidden
        public _Page_Views_Dashboard__Index_cshtml() {
        }
        
        /// <summary>
        /// Casts the request's application object to global_asax on every read: a null application
        /// object yields null, and an object of any other type throws InvalidCastException.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Runs once per render, top to bottom. Write HTML-encodes its argument unless it is an
        /// IHtmlString, while WriteLiteral emits its text unchanged, so the page structure below
        /// comes from WriteLiteral and the data comes through Write.
        /// </summary>
        public override void Execute() {
WriteLiteral("\r\n");

            
            #line 2 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
  
    // Master and user are read once here and reused for PROFILE, SYSTEMSETTINGS and the template
    // call below. User must not be null, because its TimeZoneInfo is read straight away, before
    // the script tag is written.
    var master = DorlavexMaster.Instance();
    var user = master.User;
    var timeZone = user.TimeZoneInfo;
    var appContext = Dorlavex.AppContext.GetOrCreateFromCurrentHttpContext();
    // Legacy needs master, user and appContext together, so it is built only after all three are
    // in hand; PROFILE below is its serialized form.
    var legacy = new LegacyProfileObject(master, user, appContext);

            
            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 9 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
    
        
            
            #line default
            #line hidden
// The nonce goes into the opening script tag so that, under a Content-Security-Policy that admits
// scripts by nonce, this inline script may run; Write encodes the value like any other string.
WriteLiteral("    <script nonce=\"");

            
            #line 10 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
                 Write(HttpContext.Current.GetNonce());

            
            #line default
            #line hidden
WriteLiteral("\" type=\"text/javascript\">\r\n        var DORLAVEX_URL = \"");

            
            #line 11 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
                     // Url.Action carries over ambient route values such as area from the current
                     // request, so the base URL points at Home/Index within the current area; the
                     // print page passes area = "" to force the root instead.
                     Write(Url.Action("Index", "Home"));

            
            #line default
            #line hidden
WriteLiteral("\";\r\n\r\n");

            
            #line 12 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
        
            
            #line default
            #line hidden
WriteLiteral("        ");

            
            #line 13 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
   Write(Html.UnescapeHtmlForSafelyBootstrappedJsonStringFunction());

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n        var DASHBOARD_JSON = ");

            
            #line 15 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
                        // Each SafelyBootstrapJsonString result is written between "var NAME = "
                        // and ";", so it has to be one complete JavaScript expression. Here
                        // DashboardJson is a method that takes the app context's
                        // GlobalIdentifierLookup, whereas the print page reads a DashboardJson
                        // property with no argument.
                        Write(Html.SafelyBootstrapJsonString(Model.DashboardJson(appContext.GlobalIdentifierLookup)));

            
            #line default
            #line hidden
WriteLiteral(";\r\n\r\n        var PROFILE = ");

            
            #line 17 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
                 // JavaScriptSerializer keeps .NET property names as declared, so a property named
                 // Name on the profile object is read in script as PROFILE.Name, not PROFILE.name;
                 // SYSTEMSETTINGS below follows the same rule.
                 Write(Html.SafelyBootstrapJsonString(new JavaScriptSerializer().Serialize(legacy)));

            
            #line default
            #line hidden
WriteLiteral(";\r\n        var SYSTEMSETTINGS = ");

            
            #line 18 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
                       Write(Html.SafelyBootstrapJsonString(new JavaScriptSerializer().Serialize(master.SettingsJson)));

            
            #line default
            #line hidden
WriteLiteral(";\r\n        var DATE_FORMATS = ");

            
            #line 19 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
                      // DATE_FORMATS is defined only on this page; the print view never sets it.
                      // No user has a date format of its own: these are the formats the application writes dates in.
                      Write(Html.SafelyBootstrapJsonString(new JavaScriptSerializer().Serialize(new { DateFormat = DateExtensions.DorlavexDateFormat, DateTimeFormat = DateExtensions.DorlavexDateTimeFormat })));

            
            #line default
            #line hidden
// The script closes after DATE_FORMATS, so all five globals are defined before any of the template
// markup and bundles that follow.
WriteLiteral(";\r\n    </script>\r\n");

WriteLiteral("    ");

            
            #line 21 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
// The three UI calls sit between the inline script and the first bundle; the print page makes the
// first two of them but not DialogTemplates.
Write(UI.QueryTemplates());

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 22 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
Write(UI.DashboardTemplates(user.Profile, master.IsSMTPAvailable));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 23 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
Write(UI.DialogTemplates());

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 25 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
// Bundles are written in a fixed order: libraries first, then the constants and resources URLs,
// then the shared bundles, with the page's own views-dashboard-index last. Script tags without
// async or defer run in exactly this order, so moving one changes what is already defined when
// each later one runs.
Write(Html.RenderScriptBundle("libraries"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 26 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
// TS comes from the current UTC time through ToDorlavexResourceTag, so the URL changes, and with
// it the cache entry, whenever that tag changes. The print page uses a fixed TS.
Write(Scripts.Render(Url.Action("ConstantsJS", "Home", new {languageCode = "-", TS = DateTime.UtcNow.ToDorlavexResourceTag() })));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 27 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
// Built like the constants URL, with languageCode "-" and a fresh TS from the current UTC time;
// the print page instead uses an empty languageCode and one fixed TS literal for both URLs.
Write(Scripts.Render(Url.Action("Resources", "Home", new {languageCode = "-", TS = DateTime.UtcNow.ToDorlavexResourceTag() })));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 28 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
Write(Html.RenderScriptBundle("dorlavex"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 29 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
Write(Html.RenderScriptBundle("dorlavex-ui"));

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n    ");

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 32 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
Write(Html.RenderScriptBundle("dorlavex-dashboards-js2"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 33 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
Write(Html.RenderScriptBundle("models-queryXml"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 34 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
Write(Html.RenderScriptBundle("chart-api"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 35 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
Write(Html.RenderScriptBundle("models-dataSources"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 36 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
Write(Html.RenderScriptBundle("views-shared-query"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

WriteLiteral("\r\n\r\n");

WriteLiteral("    ");

            
            #line 40 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
Write(Html.RenderScriptBundle("models-dashboard"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 41 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
// This is the only bundle that differs from the print page's list, which ends with
// views-dashboard-print-index instead; every bundle before it matches there in name and order.
Write(Html.RenderScriptBundle("views-dashboard-index"));

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

            
            #line 43 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
    
        // Same optional raw body markup as the print page (the FS app assets' body): with no assets
        // nothing is written, and the text is not encoded.
        if (Model.FsAppAssets != null)
        {

            
            #line default
            #line hidden
            
            #line 46 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
        // Body goes out after every bundle, so any script element it contains runs after all of
        // them.
        Write(Html.Raw(Model.FsAppAssets.Body));

            
            #line default
            #line hidden
            
            #line 46 "C:\repos\dashboard\Views\Dashboard\Index.cshtml"
                            
        }
    

            
            #line default
            #line hidden
WriteLiteral("    ");

WriteLiteral("\r\n");

        }
    }
}
#pragma warning restore 1591
