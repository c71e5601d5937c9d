#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex;

    /// <summary>
    /// The footer of the sign-in and start screens, from the ViewBag that SecurityController's PopulateViewBagForFooter
    /// fills: the copyright text linked to the company's web site, and the company the site is licensed to.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Shared/_FooterContent.cshtml")]
    public class _Page_Views_Shared__FooterContent_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Page_Views_Shared__FooterContent_cshtml()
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
            if (!string.IsNullOrWhiteSpace(ViewBag.Company))
            {
WriteLiteral("<span class=\"company\">");
Write(ViewBag.Company);
WriteLiteral("</span>\r\n");
            }
            if (!string.IsNullOrWhiteSpace(ViewBag.CopyrightUrl))
            {
WriteLiteral("<a class=\"copyright\" target=\"_blank\" href=\"");
Write(ViewBag.CopyrightUrl);
WriteLiteral("\">");
Write(ViewBag.CopyrightText);
WriteLiteral("</a>\r\n");
            }
            else
            {
WriteLiteral("<span class=\"copyright\">");
Write(ViewBag.CopyrightText);
WriteLiteral("</span>\r\n");
            }
        }
    }
}
#pragma warning restore 1591
