/*
 * Renders the period types page as static markup: a heading, a form that posts a new name to the
 * Save action, a delete button and an empty grid placeholder. The button and the grid hold their
 * action addresses in data-url attributes, and nothing on this page reads them.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The custom period types (Administration HomeController.CustomPeriodTypes): the grid of types that
    /// Home/CustomPeriodTypeGrid fills (each name a link to CustomPeriodType/Index), a new type's name posted to
    /// CustomPeriodType/Save, and the grid's selection deleted through CustomPeriodType/Delete.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Administration/Views/Home/CustomPeriodTypes.cshtml")]
    public class _Page_Areas_Administration_Views_Home_CustomPeriodTypes_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Page_Areas_Administration_Views_Home_CustomPeriodTypes_cshtml()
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
    ViewBag.Title = Language.PeriodTypes;

WriteLiteral("<h1>");
Write(Language.PeriodTypes);
WriteLiteral("</h1>\r\n<form id=\"frmCustomPeriodType\" method=\"post\" action=\"");
Write(Url.Action("Save", "CustomPeriodType"));
WriteLiteral("\">\r\n    <label>");
Write(Language.Name);
// The posted value travels under the field key Name, and maxlength caps it at 50 characters in the
// browser.
WriteLiteral(" <input class=\"form-control\" type=\"text\" name=\"Name\" maxlength=\"50\" /></label>\r\n    <button type=\"submit\" class=\"btn btn-primary\">");
Write(Language.Add);
// The button sits outside the form, so clicking it submits nothing.
WriteLiteral("</button>\r\n</form>\r\n<button class=\"btn btn-default\" data-id=\"btnDelete\" data-url=\"");
Write(Url.Action("Delete", "CustomPeriodType"));
WriteLiteral("\">");
Write(Language.Delete);
// The grid div is written empty and gets no rows from this page.
WriteLiteral("</button>\r\n<div data-id=\"grid\" data-url=\"");
Write(Url.Action("CustomPeriodTypeGrid", "Home"));
WriteLiteral("\"></div>\r\n");
        }
    }
}
#pragma warning restore 1591
