#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The error page of MVC's HandleErrorAttribute (a global filter), in the layout. The exception in the
    /// HandleErrorInfo is not shown to the user: the error is logged by the program's exception filter.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Shared/Error.cshtml")]
    public class _Page_Views_Shared_Error_cshtml : System.Web.Mvc.WebViewPage<System.Web.Mvc.HandleErrorInfo>
    {
        public _Page_Views_Shared_Error_cshtml()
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
            ViewBag.Title = Language.Error;
WriteLiteral("<div class=\"error-page\">\r\n    <h1>");
Write(Language.Error);
WriteLiteral("</h1>\r\n    <p>");
Write(Language.OopsSomethingWentWrong);
WriteLiteral("</p>\r\n    <p><a href=\"");
Write(Url.Content("~/"));
WriteLiteral("\">");
Write(Language.Home);
WriteLiteral("</a></p>\r\n</div>\r\n");
        }
    }
}
#pragma warning restore 1591
