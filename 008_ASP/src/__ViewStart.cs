/*
 * Sets the default layout for views under the CRM area. A ViewStartPage subclass assigns Layout in
 * Execute, and a separate factory class has a static method that constructs that page. The factory
 * cannot be instantiated outside itself.
 */
namespace __ASP {
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Optimization;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    using Dorlavex.Models;
    using System.Web.UI.WebControls;
    
    internal class FastObjectFactory_app_web_kmzhvs2m {
        
        private FastObjectFactory_app_web_kmzhvs2m() {
        }
        
        /// <summary>
        /// Each call constructs a new page object, returned as object, so a caller must cast it to
        /// use page members.
        /// </summary>
        private static object Create_ASP__Page_Areas_CRM_Views__ViewStart_cshtml() {
            return new ASP._Page_Areas_CRM_Views__ViewStart_cshtml();
        }
    }
}

namespace ASP {
    #line hidden
    using System.Configuration.Assemblies;
    using System.Diagnostics.CodeAnalysis;
    using System.IO.Compression;
    using System.Security.Cryptography;
    using System.Security.Principal;
    using System.Security.Permissions;
    using System.Timers;
    using System.Transactions;
    using System.Web;
    using System.Web.Caching;
    using System.Web.DynamicData;
    using System.Web.SessionState;
    using System.Web.Configuration;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Web.Util;
    using Dorlavex;
    using Dorlavex.Models;
    
    
    #line default
    #line hidden
    
    public class _Page_Areas_CRM_Views__ViewStart_cshtml : System.Web.Mvc.ViewStartPage {
        
        #line hidden

        public _Page_Areas_CRM_Views__ViewStart_cshtml() {
        }
        
        /// <summary>
        /// Casts the current request's application instance to global_asax; the cast throws
        /// InvalidCastException if that object is another type.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Runs before the CRM area's views render, so the Layout set here is the default those
        /// views use unless they assign their own.
        /// </summary>
        public override void Execute() {
            
            #line 1 "..\..\Areas\CRM\Views\_ViewStart.cshtml"
  
    // The ~ prefix resolves from the application root, so CRM views use the site-wide shared
    // layout rather than one inside Areas/CRM.
    Layout = "~/Views/Shared/_Layout.cshtml";

            
            #line default
            #line hidden
        }
    }
}
