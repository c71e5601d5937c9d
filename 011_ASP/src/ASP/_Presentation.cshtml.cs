/*
 * Renders the presentation page in order: the model's asset body markup without encoding, a line
 * break, the "_Presentation" partial view, and another line break. ApplicationInstance gives the
 * request's application object typed as global_asax.
 */
namespace ASP
{
    using System;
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
    using Dorlavex.ViewModels;
    
    public class _Page_Views_Presentation__Index_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.ViewModels.PresentationViewModel>
    {
        public _Page_Views_Presentation__Index_cshtml()
        {
        }
        protected global_asax ApplicationInstance
        {
            get
            {
                // A direct cast, so it throws InvalidCastException if the running application
                // object is not a global_asax.
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        public override void Execute()
        {
            
            #line 1 "..\..\Views\Presentation\Index.cshtml"
            // Html.Raw writes Body as markup rather than encoded text; a null Model or FsAppAssets
            // throws here.
            Write(Html.Raw(Model.FsAppAssets.Body));

            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 2 "..\..\Views\Presentation\Index.cshtml"
// The partial receives the same PresentationViewModel instance as this page.
Write(Html.Partial("_Presentation", Model));

            #line default
            #line hidden
WriteLiteral("\r\n");

        }
    }
}
