/*
 * Holds a parameterless factory that returns a new view-start page; the private constructor stops
 * the holder itself from being created, so the factory is reached only as a static method.
 */
namespace __ASP
{
    using System.Web;
    using System.Web.WebPages;
    using System.Web.Security;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Mvc;
    using System.Web.Routing;
    using System.Web.Profile;
    using System.Net.Mail;
    
    
    internal class FastObjectFactory_app_web_se5b4hef
    {
        private FastObjectFactory_app_web_se5b4hef()
        {
        }
        
        /// <summary>
        /// Each call builds a fresh instance, so no page state is shared between calls.
        /// </summary>
        private static object Create_ASP__Page_Views__ViewStart_cshtml()
        {
            return new ASP._Page_Views__ViewStart_cshtml();
        }
    }
}
