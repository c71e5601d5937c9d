/*
 * Sets the default layout for views in the Administration area. MVC runs this view-start page
 * before each view under that folder, and its Execute assigns the layout those views inherit. The
 * #line directives map each using directive and the Layout assignment back to lines of
 * Areas\Administration\Views\_ViewStart.cshtml, so errors and the debugger point at that file.
 * Warning 1591 (missing XML comment on a public member) is disabled here and restored at the end
 * of the file.
 */
#pragma warning disable 1591

namespace ASP {
    #line 1 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    
    #line default
    #line hidden
    
    #line 2 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    
    #line default
    #line hidden
    
    #line 3 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    
    #line default
    #line hidden
    
    #line 4 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    
    #line default
    #line hidden
    
    #line 5 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    
    #line default
    #line hidden
    
    #line 6 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    
    #line default
    #line hidden
    
    #line 7 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    
    #line default
    #line hidden
    
    #line 8 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    using System.Net.Http;
    
    #line default
    #line hidden
    
    #line 9 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    using System.Net.Http.Headers;
    
    #line default
    #line hidden
    
    #line 10 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    
    #line default
    #line hidden
    
    #line 11 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    
    #line default
    #line hidden
    
    #line 12 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    
    #line default
    #line hidden
    
    #line 13 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    using System.Web;
    
    #line default
    #line hidden
    
    #line 14 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    using System.Web.Helpers;
    
    #line default
    #line hidden
    
    #line 15 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    using System.Web.Mvc;
    
    #line default
    #line hidden
    
    #line 16 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    using System.Web.Mvc.Ajax;
    
    #line default
    #line hidden
    
    #line 17 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    using System.Web.Mvc.Html;
    
    #line default
    #line hidden
    
    #line 18 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    using System.Web.Routing;
    
    #line default
    #line hidden
    
    #line 19 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    using System.Web.Security;
    
    #line default
    #line hidden
    
    #line 20 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    using System.Web.UI;
    
    #line default
    #line hidden
    
    #line 21 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    using System.Web.UI.HtmlControls;
    
    #line default
    #line hidden
    
    #line 22 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    using System.Web.UI.WebControls;
    
    #line default
    #line hidden
    
    #line 23 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
    using System.Web.WebPages;
    
    #line default
    #line hidden
    using System.Web.WebPages.Html;
    
    /// <summary>
    /// CA1812 flags internal classes that look never instantiated; it is suppressed because
    /// instances come from the factory method in __ASP.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1812")]
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class _Page_Areas_Administration_Views__ViewStart_cshtml : System.Web.Mvc.ViewStartPage {
        /// <summary>
        /// The parameterless constructor is required because the factory creates the page with a
        /// plain new and no arguments.
        /// </summary>
        public _Page_Areas_Administration_Views__ViewStart_cshtml() {
        }
        /// <summary>
        /// This is a direct cast, so it throws InvalidCastException if the running application
        /// object is not a global_asax. A null ApplicationInstance passes through as null.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Only the Layout assignment runs here. A view in this folder that sets its own Layout
        /// afterwards overrides this default.
        /// </summary>
        public override void Execute() {
            
            #line 2 "..\..\Areas\Administration\Views\_ViewStart.cshtml"
            // The app-relative path makes Administration area views use the site-wide shared
            // layout, not one under the area's own folder.
            Layout = "~/Views/Shared/_Layout.cshtml";
            
            
            #line default
            #line hidden
        }
    }
}
#pragma warning restore 1591
