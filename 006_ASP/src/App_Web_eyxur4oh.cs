/*
 * Creates the view-start page for the Administration area through a parameterless factory method;
 * when that page runs, it sets the layout path the area's views use.
 */
namespace __ASP {
    internal class FastObjectFactory_app_web_eyxur4oh {
        
        private FastObjectFactory_app_web_eyxur4oh() {
        }
        
        /// <summary>
        /// Returns a new page instance on each call, typed as object.
        /// </summary>
        private static object Create_ASP__Page_Areas_Administration_Views__ViewStart_cshtml() {
            return new ASP._Page_Areas_Administration_Views__ViewStart_cshtml();
        }
    }
}
namespace ASP {
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.Routing;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;

    
    public class _Page_Areas_Administration_Views__ViewStart_cshtml : System.Web.Mvc.ViewStartPage {
        
        public _Page_Areas_Administration_Views__ViewStart_cshtml() {
        }
        
        protected global_asax ApplicationInstance {
            get {
                // The cast throws InvalidCastException if the request's application instance is
                // not a global_asax.
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        public override void Execute() {
            // The leading tilde resolves against the application root, not the Administration area
            // folder.
            this.Layout = "~/Views/Shared/_Layout.cshtml";
        }
    }
}
