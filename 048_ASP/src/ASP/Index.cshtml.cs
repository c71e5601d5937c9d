/*
 * Renders the presentation page by writing the model's asset body markup and then the
 * _Presentation partial view for the same model, with a line break after each.
 */
namespace ASP {
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;

    using System.ComponentModel.DataAnnotations;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Optimization;
    using System.Web.Routing;
    
    
    /// <summary>
    ///_Page_Views_Presentation__Index_cshtml class.
    ///</summary>
    public class _Page_Views_Presentation__Index_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.ViewModels.PresentationViewModel> {
        
        /// <summary>
        ///_Page_Views_Presentation__Index_cshtml Constructor
        ///</summary>
        public _Page_Views_Presentation__Index_cshtml() {
        }
        
        /// <summary>
        /// Casts the current request's application object to global_asax, so an application of any
        /// other type throws InvalidCastException.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        ///Execute method
        ///</summary>
        public override void Execute() {
            
      // Html.Raw skips HTML encoding, so Body is emitted as markup; a null Model or FsAppAssets
      // throws here.
      Write(Html.Raw(Model.FsAppAssets.Body));

WriteLiteral("\r\n");


// Passes the same view model on, so the partial's output follows the body markup.
Write(Html.Partial("_Presentation", Model));

WriteLiteral("\r\n");


        }
    }
}
#pragma warning restore 1591
