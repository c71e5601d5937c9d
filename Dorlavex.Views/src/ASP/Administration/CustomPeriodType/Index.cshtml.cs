/*
 * Renders the page for one custom period type: its name as the heading, a back link, then either
 * the editing controls or a notice saying why editing is off, and finally an empty grid
 * placeholder. All data comes from Model.CustomPeriodType, and
 * Model.ShouldRenderControlsToEditCustomPeriodType picks the branch. The forms and the delete
 * button only carry CustomPeriod action URLs and the type's ID, so the saving, uploading, deleting
 * and grid filling happen in those actions.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.Areas.Administration.Views.CustomPeriodType;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// One custom period type (CustomPeriodTypeController.Index, IndexViewModel): its name, the grid of its periods that
    /// CustomPeriod/CustomPeriodGrid fills and, when the type may be edited (not synced, not in a solution), a period
    /// posted to CustomPeriod/Save, a file of periods to CustomPeriod/Upload and the grid's selection deleted through
    /// CustomPeriod/Delete; otherwise why it can't be.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Administration/Views/CustomPeriodType/Index.cshtml")]
    public class _Page_Areas_Administration_Views_CustomPeriodType_Index_cshtml : System.Web.Mvc.WebViewPage<IndexViewModel>
    {
        public _Page_Areas_Administration_Views_CustomPeriodType_Index_cshtml()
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
    // Every later line reads this object, so a null CustomPeriodType throws here or on the next
    // line.
    var customPeriodType = Model.CustomPeriodType;
    ViewBag.Title = customPeriodType.Name;

WriteLiteral("<h1>");
// Write HTML-encodes the name, so markup in a type's name shows as text.
Write(customPeriodType.Name);
WriteLiteral("</h1>\r\n<a class=\"btn btn-default\" href=\"");
Write(Url.Action("CustomPeriodTypes", "Home"));
WriteLiteral("\">");
Write(Language.Back);
WriteLiteral("</a>\r\n");

            // Both forms and the delete button render only when this flag is true; otherwise one
            // notice renders in their place.
            if (Model.ShouldRenderControlsToEditCustomPeriodType)
            {
WriteLiteral("<form id=\"frmCustomPeriod\" method=\"post\" action=\"");
Write(Url.Action("Save", "CustomPeriod"));
// The save form always posts ID as 0, together with the type's ID.
WriteLiteral("\">\r\n    <input type=\"hidden\" name=\"ID\" value=\"0\" />\r\n    <input type=\"hidden\" name=\"CustomPeriodTypeID\" value=\"");
Write(customPeriodType.ID);
WriteLiteral("\" />\r\n    <label>");
Write(Language.Name);
WriteLiteral(" <input class=\"form-control\" type=\"text\" name=\"Name\" /></label>\r\n    <label>");
Write(Language.StartDate);
WriteLiteral(" <input class=\"form-control\" type=\"date\" name=\"StartAt\" /></label>\r\n    <label>");
Write(Language.EndDate);
WriteLiteral(" <input class=\"form-control\" type=\"date\" name=\"EndAt\" /></label>\r\n    <label>");
Write(Language.Year);
WriteLiteral(" <input class=\"form-control\" type=\"number\" name=\"CustomYear\" /></label>\r\n    <button type=\"submit\" class=\"btn btn-primary\">");
Write(Language.SaveCustomPeriod);
WriteLiteral("</button>\r\n</form>\r\n<form id=\"frmUpload\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
Write(Url.Action("Upload", "CustomPeriod"));
// The upload form names the type's ID periodTypeID, not CustomPeriodTypeID as in the save form,
// because each action binds its own parameter name.
WriteLiteral("\">\r\n    <input type=\"hidden\" name=\"periodTypeID\" value=\"");
Write(customPeriodType.ID);
WriteLiteral("\" />\r\n    <label>");
Write(Language.SelectFileToUpload);
WriteLiteral(" <input type=\"file\" name=\"file\" /></label>\r\n    <label>");
Write(Language.DateFormat);
// The date format field starts as "yyyy-mm-dd" and can be edited before uploading.
WriteLiteral(" <input class=\"form-control\" type=\"text\" name=\"dateFormat\" value=\"yyyy-mm-dd\" /></label>\r\n    <button type=\"submit\" class=\"btn btn-default\">");
Write(Language.Upload);
// The delete button is outside any form and only carries its URL in data-url, so clicking it sends
// no request by itself.
WriteLiteral("</button>\r\n</form>\r\n<button class=\"btn btn-default\" data-id=\"btnDelete\" data-url=\"");
Write(Url.Action("Delete", "CustomPeriod"));
WriteLiteral("\">");
Write(Language.Delete);
WriteLiteral("</button>\r\n");
            }
            else
            {
WriteLiteral("<p class=\"alert alert-info\">");
// A null, empty or whitespace-only SyncItemName shows the "part of a solution" notice; any other
// value, such as "Periods", shows the sync period type notice.
Write(string.IsNullOrWhiteSpace(customPeriodType.SyncItemName) ? Language.PeriodTypeIsPartOfASolution : Language.ThePeriodTypeIsASyncPeriodType);
WriteLiteral("</p>\r\n");
            }

WriteLiteral("<div data-id=\"grid\" data-url=\"");
// The grid URL carries the type's ID as customPeriodTypeID, e.g. customPeriodTypeID=7 for type 7.
// The placeholder renders in both branches.
Write(Url.Action("CustomPeriodGrid", "CustomPeriod", new { customPeriodTypeID = customPeriodType.ID }));
WriteLiteral("\"></div>\r\n");
        }
    }
}
#pragma warning restore 1591
