/*
 * Sets the page layout for views in the CRM area: MVC runs this view-start page before each view
 * there, and Execute assigns the layout those views render inside.
 */
namespace ASP {
    using System.Resources;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Hosting;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Profile;
    using System.Web.SessionState;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    
    #line 1 "..\..\Areas\CRM\Views\_ViewStart.cshtml"
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/CRM/Views/_ViewStart.cshtml")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Web.Razor", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class _Page_Areas_CRM_Views__ViewStart_cshtml : System.Web.Mvc.ViewStartPage {
        public _Page_Areas_CRM_Views__ViewStart_cshtml() {
        }
        protected global_asax ApplicationInstance {
            get {
                // A direct cast, so this throws InvalidCastException if the running application
                // instance is not a global_asax.
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        public override void Execute() {
            
            #line 2 "..\..\Areas\CRM\Views\_ViewStart.cshtml"
            // The "~" makes the path relative to the application root, so CRM views share the
            // site-wide layout outside the area; a single view can still set its own Layout to
            // override it.
            Layout = "~/Views/Shared/_Layout.cshtml";
            
            #line default
            #line hidden
        }
    }
}
