#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The new administration application (AdminAppController.Index): the head and body of its front-end assets
    /// (ViewBag.Head, ViewBag.Body), the head among the page's stylesheets and the body as the page.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Administration/Views/AdminApp/Index.cshtml")]
    public class _Page_Areas_Administration_Views_AdminApp_Index_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Page_Areas_Administration_Views_AdminApp_Index_cshtml()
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
    ViewBag.Title = Language.Administration;
    string head = ViewBag.Head;
    string body = ViewBag.Body;

    DefineSection("stylesheets", () =>
    {
        Write(Html.Raw(head));
    });

Write(Html.Raw(body));
WriteLiteral("\r\n");
        }
    }
}
#pragma warning restore 1591
