/*
 * Renders a stand-alone print page for a dashboard. With Layout set to null it writes the whole
 * document itself, linking the favicon and five stylesheet bundles in the head. A nonce-tagged
 * head script sets the same base URL, DASHBOARD_JSON, PROFILE and SYSTEMSETTINGS globals as the
 * dashboard page, but from the print view model and without DATE_FORMATS. The body holds a toolbar
 * for orientation, page size and printing, and a dashboard frame showing author and render time. A
 * second script then sets APP_SETTINGS, and templates, script bundles and optional raw markup from
 * the model's KeyValues close the body.
 */
namespace ASP {
    using System;
    
    
    #line 1 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
    
    #line default
    #line hidden
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Script.Serialization;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    
    #line 3 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
    using Dorlavex.Models.Master;
    
    #line default
    #line hidden
    
    #line 2 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
    using Dorlavex.ViewModels;
    
    #line default
    #line hidden
    using Shared.Web.Extensions;
    
    #line 1 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
    using Dorlavex.MultiLingual.LanguageResources;
    
    #line default
    #line hidden
    
    #line 7 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
    using Shared.Extensions;
    
    #line default
    #line hidden
    using Shared.Web.Infrastructure;
    using Dorlavex.Extensions;
    using Dorlavex.Models;
    using Dorlavex.Models.Master.UserPartials;
    using System.Web.Optimization;
    
    #line 4 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
    
    #line default
    #line hidden
    
    /// <summary>
    /// View class whose Model is a PrintDashboardViewModel; Execute reads only DashboardJson and
    /// KeyValues from the model.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class _Page_Views_Dashboard_Print_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.ViewModels.PrintDashboardViewModel> {
        
        #line hidden
        public _Page_Views_Dashboard_Print_cshtml() {
        }
        
        /// <summary>
        /// Same cast as on the dashboard page: a null application object gives null, and any type
        /// other than global_asax throws InvalidCastException.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Writes head, body and scripts in one pass. The master and user locals are set partway
        /// through the head, after the stylesheet links, and both scripts and the body markup use
        /// them.
        /// </summary>
        public override void Execute() {
WriteLiteral("\r\n");

            
            #line 2 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
  
    // With no layout, nothing wraps this output, so the page supplies its own doctype, html, head
    // and body elements. The layout is applied only after Execute runs, so setting it here still
    // takes effect.
    Layout = null;

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n<!DOCTYPE html>\r\n\r\n<html>\r\n<head>\r\n    <link rel=\"icon\"");

// The favicon href comes from Url.Images().Favicon(). WriteAttribute encodes the value, and a null
// result leaves the href attribute out altogether.
WriteAttribute("href", Tuple.Create(" href=\"", 439), Tuple.Create("\"", 469)
, Tuple.Create(Tuple.Create("", 446), Tuple.Create<System.Object, System.Int32>(Url.Images().Favicon()
, 446), false)
);

WriteLiteral(" type=\"image/png\" />\r\n    <meta name=\"viewport\" content=\"width=device-width\" />\r\n" +
"    <title>Print Dashboard</title>\r\n\r\n");

            
            #line 12 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
    
            
            #line default
            #line hidden
WriteLiteral("    ");

            
            #line 13 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
// The stylesheet bundles are written in this order, so where rules of equal specificity clash, the
// later bundle wins, ending with dashboard-print.
Write(Html.RenderStylesheetBundle("bootstrap"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 14 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
    
            
            #line default
            #line hidden
WriteLiteral("    ");

            
            #line 15 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
Write(Html.RenderStylesheetBundle("dorlavex-js"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 16 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
    
            
            #line default
            #line hidden
WriteLiteral("    ");

            
            #line 17 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
Write(Html.RenderStylesheetBundle("dorlavex-ui"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 18 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
    
            
            #line default
            #line hidden
WriteLiteral("    ");

            
            #line 19 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
Write(Html.RenderStylesheetBundle("dashboard"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 20 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
    
            
            #line default
            #line hidden
WriteLiteral("    ");

            
            #line 21 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
Write(Html.RenderStylesheetBundle("dashboard-print"));

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

            
            #line 23 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
    
            
            #line default
            #line hidden
            
            #line 23 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
     
        // The locals are set here, after the stylesheet links and before the first script. User
        // must not be null, because user.TimeZoneInfo is read at once and user.DisplayName is read
        // later in the body.
        var master = DorlavexMaster.Instance();
        var user = master.User;
        var timeZone = user.TimeZoneInfo;
        var appContext = Dorlavex.AppContext.GetOrCreateFromCurrentHttpContext();
        var legacy = new LegacyProfileObject(master, user, appContext);
    
            
            #line default
            #line hidden
            
            #line 30 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
    
        
            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n    <script nonce=\"");

            
            #line 31 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                 // Each of the page's two scripts gets its nonce from its own GetNonce call. Under
                 // a nonce-based Content-Security-Policy, each value must match the policy's
                 // nonce, or that script does not run.
                 Write(HttpContext.Current.GetNonce());

            
            #line default
            #line hidden
WriteLiteral("\" type=\"text/javascript\">\r\n        var DORLAVEX_URL = \"");

            
            #line 32 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                     // area = "" overrides the ambient area route value, so the base URL always
                     // points at Home/Index outside any area, even when this page is served from
                     // one.
                     Write(Url.Action("Index", "Home", new { area = "" }));

            
            #line default
            #line hidden
WriteLiteral("\";\r\n\r\n");

            
            #line 34 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
        
            
            #line default
            #line hidden
WriteLiteral("        ");

            
            #line 35 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
   Write(Html.UnescapeHtmlForSafelyBootstrappedJsonStringFunction());

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n        var DASHBOARD_JSON = ");

            
            #line 37 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                        // DashboardJson is read as a ready property of the print model, with no
                        // lookup argument, unlike the dashboard page's method call.
                        Write(Html.SafelyBootstrapJsonString(Model.DashboardJson));

            
            #line default
            #line hidden
WriteLiteral(";\r\n\r\n        var PROFILE = ");

            
            #line 39 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                 // PROFILE and SYSTEMSETTINGS are built by the same expressions as on the
                 // dashboard page, so shared scripts find the same as-declared property names on
                 // both pages.
                 Write(Html.SafelyBootstrapJsonString(new JavaScriptSerializer().Serialize(legacy)));

            
            #line default
            #line hidden
WriteLiteral(";\r\n        var SYSTEMSETTINGS = ");

            
            #line 40 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                       Write(Html.SafelyBootstrapJsonString(new JavaScriptSerializer().Serialize(master.SettingsJson)));

            
            #line default
            #line hidden
// The print-style element is written empty, as are lblName, the page-size menu and dashboard-lines
// below; none of them gets content from the server.
WriteLiteral(";\r\n    </script>\r\n\r\n    <style id=\"print-style\" type=\"text/css\"></style>\r\n</head>\r\n" +
"<body>\r\n    <div class=\"dashboard-print-main\">\r\n        <div class=\"toolbar\" id=\"prin" +
"t-options\">\r\n            <div class=\"btn-group\" data-id=\"dsPageOrientation\">\r\n         " +
"       <button class=\"btn btn-default dropdown-toggle\" data-toggle=\"dropdown\" title=\"");

            
            #line 45 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                                                                                    // Write encodes the localised text, so a quote in it
                                                                                    // cannot close the title attribute early; the same
                                                                                    // string is written again as the button's label.
                                                                                    Write(Language.PageOrientation);

            
            #line default
            #line hidden
WriteLiteral("\" data-help=\"TODO\">");

            
            #line 45 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                                                                                                               Write(Language.PageOrientation);

            
            #line default
            #line hidden
WriteLiteral(" <span class=\"caret\"></span></button>\r\n                <ul class=\"dropdown-menu\">\r\n" +
"                    <li data-value=\"landscape\"><a>");

            
            #line 47 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                                             // The option text is localised, while data-value
                                             // keeps the fixed keys landscape and portrait, so a
                                             // choice reads the same in every language.
                                             Write(Language.Landscape);

            
            #line default
            #line hidden
WriteLiteral("</a></li>\r\n                    <li data-value=\"portrait\"><a>");

            
            #line 48 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                                            Write(Language.Portrait);

            
            #line default
            #line hidden
WriteLiteral("</a></li>\r\n                </ul>\r\n            </div>\r\n            <div class=\"btn-gro" +
"up\" data-id=\"dsPageSize\">\r\n                <button class=\"btn btn-default dropdown-tog" +
"gle\" data-toggle=\"dropdown\" title=\"");

            
            #line 51 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                                                                                    Write(Language.PageSize);

            
            #line default
            #line hidden
WriteLiteral("\" data-help=\"TODO\">");

            
            #line 51 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                                                                                                                Write(Language.PageSize);

            
            #line default
            #line hidden
WriteLiteral(" <span class=\"caret\"></span></button>\r\n                <ul class=\"dropdown-menu\"></" +
"ul>\r\n            </div>\r\n            <div class=\"btn-group\">\r\n                <button " +
"type=\"button\" class=\"btn btn-default\" data-id=\"btnPrint\" data-help=\"TODO\">");

            
            #line 54 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                                                                            Write(Language.Print);

            
            #line default
            #line hidden
WriteLiteral("</button>\r\n            </div>\r\n        </div>\r\n\r\n        <div id=\"dashboard-wrapper" +
"\" ");

            
            #line 58 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                              // Whatever Html.Hide() returns is written inside the opening tag of
                              // dashboard-wrapper, after the id attribute and before the closing
                              // >, so it has to be attribute markup.
                              Write(Html.Hide());

            
            #line default
            #line hidden
WriteLiteral(">\r\n            <div id=\"dashboard\">\r\n                <div id=\"dashboard-info\">\r\n " +
"                   <div data-id=\"lblAuthor\">");

            
            #line 61 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                                       // DisplayName is HTML-encoded by Write, so a name such as
                                       // a<b shows as text instead of opening a tag.
                                       Write(user.DisplayName);

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n                    <div data-id=\"lblName\"></div>\r\n                  " +
"  <div data-id=\"lblDate\">");

            
            #line 63 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                                     // lblDate shows the moment of rendering: UTC now, passed to
                                     // the extension with the user's TimeZoneInfo, which is the
                                     // only place timeZone is used. The date stays fixed once the
                                     // page is sent.
                                     Write(DateTime.UtcNow.ToDorlavexDateTimeString(timeZone));

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n                </div>\r\n                <div id=\"dashboard-body\">\r\n        " +
"            <ul id=\"dashboard-lines\"></ul>\r\n                </div>\r\n            </div>" +
"\r\n        </div>\r\n    </div>\r\n     <script nonce=\"");

            
            #line 69 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                 // This second script comes after the body markup but before every bundle, so
                 // APP_SETTINGS exists by the time any bundle runs.
                 Write(HttpContext.Current.GetNonce());

            
            #line default
            #line hidden
WriteLiteral("\" type=\"text/javascript\">\r\n");

WriteLiteral("        ");

            
            #line 70 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
   Write(Html.UnescapeHtmlForSafelyBootstrappedJsonStringFunction());

            
            #line default
            #line hidden
WriteLiteral("\r\n    \r\n        var APP_SETTINGS = ");

            
            #line 72 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                      // Unlike PROFILE and SYSTEMSETTINGS, APP_SETTINGS uses Json.NET with
                      // camel-cased names and no indentation. A settings property named DateFormat
                      // is therefore read in script as APP_SETTINGS.dateFormat. Only this page
                      // defines APP_SETTINGS.
                      Write(Html.SafelyBootstrapJsonString(JsonConvert.SerializeObject(appContext.Settings, Formatting.None, new JsonSerializerSettings
                                {
                                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                                })));

            
            #line default
            #line hidden
WriteLiteral(";\r\n        </script>\r\n\r\n");

WriteLiteral("    ");

            
            #line 79 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
// Only QueryTemplates and DashboardTemplates are written here; the DialogTemplates call the
// dashboard page adds is absent.
Write(UI.QueryTemplates());

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 80 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
Write(UI.DashboardTemplates(user?.Profile, master.IsSMTPAvailable));

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

WriteLiteral("    ");

            
            #line 82 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
Write(Html.RenderScriptBundle("libraries"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 83 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
// With an empty languageCode and a fixed TS literal, this URL and the resources URL below come out
// the same on every request, unlike the time-based ones on the dashboard page.
Write(Scripts.Render(Url.Action("ConstantsJS", "Home", new {languageCode = "", TS = "24.2.5.1"})));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 84 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
Write(Scripts.Render(Url.Action("Resources", "Home", new {languageCode = "", TS = "24.2.5.1"})));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 85 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
Write(Html.RenderScriptBundle("dorlavex"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 86 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
Write(Html.RenderScriptBundle("dorlavex-ui"));

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n    ");

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 89 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
Write(Html.RenderScriptBundle("dorlavex-dashboards-js2"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 90 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
Write(Html.RenderScriptBundle("models-queryXml"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 91 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
Write(Html.RenderScriptBundle("chart-api"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 92 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
Write(Html.RenderScriptBundle("models-dataSources"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 93 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
Write(Html.RenderScriptBundle("views-shared-query"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

WriteLiteral("\r\n\r\n");

WriteLiteral("    ");

            
            #line 97 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
Write(Html.RenderScriptBundle("models-dashboard"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 98 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
// The print page's own bundle comes last, after the same run of shared bundles, in the same order,
// that the dashboard page writes.
Write(Html.RenderScriptBundle("views-dashboard-print-index"));

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

            
            #line 100 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
    
        object raw;
        // The body markup comes from KeyValues under fsAppAssetsBody rather than a typed property.
        // A missing key writes nothing, and a stored value that is not a string makes the cast
        // below throw InvalidCastException.
        if (Model.KeyValues.TryGetValue("fsAppAssetsBody", out raw))
        {

            
            #line default
            #line hidden
            
            #line 103 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
        // Html.Raw writes the text unencoded after every bundle and just before </body>, so any
        // script element in it runs after all of them.
        Write(Html.Raw((string)raw));

            
            #line default
            #line hidden
            
            #line 103 "C:\repos\dashboard\Views\Dashboard\Print.cshtml"
                      
        }
    

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("</body>\r\n</html>");

        }
    }
}
#pragma warning restore 1591
