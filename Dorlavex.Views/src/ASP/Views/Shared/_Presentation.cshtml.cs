#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;

    /// <summary>
    /// The presentation's frame, inside the presentation page (Views/Presentation/_Index): its name and description
    /// over the container its slides fill; the presentation itself reaches the page's scripts as the
    /// StandardViewModel's PresentationJson key value.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Shared/_Presentation.cshtml")]
    public class _Page_Views_Shared__Presentation_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.ViewModels.PresentationViewModel>
    {
        public _Page_Views_Shared__Presentation_cshtml()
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
WriteLiteral("<div class=\"presentation\" data-presentation-id=\"");
Write(Model.ID);
WriteLiteral("\" lang=\"");
Write(Model.UserLanguage);
WriteLiteral("\">\r\n    <h1>");
Write(Model.Name);
WriteLiteral("</h1>\r\n    <p>");
Write(Model.Description);
WriteLiteral("</p>\r\n    <div id=\"presentation\"></div>\r\n</div>\r\n");
        }
    }
}
#pragma warning restore 1591
