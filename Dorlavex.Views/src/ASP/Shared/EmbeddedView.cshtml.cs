#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Mvc.Html;
    using Dorlavex;
    using Dorlavex.ViewModels;

    /// <summary>
    /// The page host of embedded favourites and dashboards (Favourite.Embed/External, Dashboard.Embed). The embedding is in
    /// the model (StandardViewModelFactory's embed attributes: the "embedded" layout classes, its stylesheet bundle, the
    /// logo only for signed-out viewers), so the page is the standard page host's.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Shared/EmbeddedView.cshtml")]
    public class _Page_Views_Shared_EmbeddedView_cshtml : System.Web.Mvc.WebViewPage<StandardViewModel>
    {
        public _Page_Views_Shared_EmbeddedView_cshtml()
        {
        }
        protected global_asax ApplicationInstance
        {
            get
            {
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
        public override void Execute()
        {
            Layout = null;
Write(Html.Partial("StandardView", Model));
        }
    }
}
#pragma warning restore 1591
