/*
 * Sets the default layout for MVC views: ASP.NET MVC runs this start page before rendering a view,
 * and its Execute assigns the shared layout path, which views inherit unless they set their own
 * Layout.
 */
namespace ASP
{
    using System.Net.Mail;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.WebPages;
    
    
    public class _Page_Views__ViewStart_cshtml : System.Web.Mvc.ViewStartPage
    {
        public _Page_Views__ViewStart_cshtml()
        {
        }
        
        /// <summary>
        /// Casts the request's application instance to global_asax, so the cast throws
        /// InvalidCastException if the running application object is of another type.
        /// </summary>
        protected global_asax ApplicationInstance
        {
            get
            {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        public override void Execute()
        {
            
            #line 1 "..\..\Views\_ViewStart.cshtml"
            // The leading ~ resolves against the application root, so the path holds whatever
            // folder the rendered view lives in.
            Layout = "~/Views/Shared/_Layout.cshtml";
            
            #line default
            #line hidden
        }
    }
}
