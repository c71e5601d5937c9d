/*
 * Writes a single form that posts a name and description to the SolutionTemplate Create action and
 * sets the page title from the Solutions resource. The page is typed dynamic and reads no model,
 * so it renders the same for every request.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The solutions page (Administration HomeController.Solutions): a solution template's name and description
    /// posted to SolutionTemplate/Create, which answers with the template's zip.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Administration/Views/Home/Solutions.cshtml")]
    public class _Page_Areas_Administration_Views_Home_Solutions_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Page_Areas_Administration_Views_Home_Solutions_cshtml()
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
    ViewBag.Title = Language.Solutions;

WriteLiteral("<h1>");
Write(Language.Solutions);
WriteLiteral("</h1>\r\n<form id=\"frmSolutionTemplate\" method=\"post\" action=\"");
Write(Url.Action("Create", "SolutionTemplate"));
WriteLiteral("\">\r\n    <h2>");
Write(Language.CreateSolution);
WriteLiteral("</h2>\r\n    <label>");
Write(Language.Name);
// Unlike the other pages' 50-character names, neither field has maxlength or required, so empty or
// long values reach the action unchecked here.
WriteLiteral(" <input class=\"form-control\" type=\"text\" name=\"name\" /></label>\r\n    <label>");
Write(Language.Description);
WriteLiteral(" <textarea class=\"form-control\" name=\"description\"></textarea></label>\r\n    <button type=\"submit\" class=\"btn btn-primary\">");
Write(Language.Create);
WriteLiteral("</button>\r\n</form>\r\n");
        }
    }
}
#pragma warning restore 1591
