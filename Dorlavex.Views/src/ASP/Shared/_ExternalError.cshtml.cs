/*
 * Writes a single heading inside an external-error block, taking its text from the ViewBag only,
 * since the page reads no model.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The view-specific partial of the external views' error page (StandardViewModelFactory.CreateStandardExternalErrorViewModel,
    /// ExternalViewErrorHandler): the message in ViewBag.ErrorMessage.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Shared/_ExternalError.cshtml")]
    public class _Page_Views_Shared__ExternalError_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Page_Views_Shared__ExternalError_cshtml()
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
WriteLiteral("<div class=\"external-error\">\r\n    <h3>");
// ViewBag.ErrorMessage is dynamic and may be absent; then the localized generic error text
// appears, and Write HTML-encodes either one.
Write(ViewBag.ErrorMessage ?? Language.Error);
WriteLiteral("</h3>\r\n</div>\r\n");
        }
    }
}
#pragma warning restore 1591
