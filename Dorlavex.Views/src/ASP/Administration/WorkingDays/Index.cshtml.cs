/*
 * Renders one calendar's page from its Model in this order: heading and back link, rename form,
 * add-day form, delete button, and an empty grid container. The calendar's ID goes into both forms
 * as a hidden field, named ID for the rename and calendarID for the day. The delete button and the
 * grid carry their target URLs only as data-url attributes. The grid div is written with no rows.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.MultiLingual.LanguageResources;
    using Calendar = Dorlavex.Master.Models.Calendar;

    /// <summary>
    /// One working-day calendar (WorkingDaysController.Index, the Calendar it loads): its name posted back to
    /// WorkingDays/SaveCalendar, a day's working value to WorkingDays/SaveWorkingDay (id 0: the day's own row is found
    /// by its date), and the grid of its days that WorkingDays/WorkingDayGrid fills, its selection deleted through
    /// WorkingDays/DeleteWorkingDay.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Administration/Views/WorkingDays/Index.cshtml")]
    public class _Page_Areas_Administration_Views_WorkingDays_Index_cshtml : System.Web.Mvc.WebViewPage<Calendar>
    {
        public _Page_Areas_Administration_Views_WorkingDays_Index_cshtml()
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
    // Model is dereferenced at once, so a null Calendar throws here before any markup is written.
    ViewBag.Title = Model.Name;

WriteLiteral("<h1>");
// Write HTML-encodes the name, so markup characters in a calendar name appear as text in both the
// heading and the input value.
Write(Model.Name);
WriteLiteral("</h1>\r\n<a class=\"btn btn-default\" href=\"");
Write(Url.Action("WorkingDays", "Home"));
WriteLiteral("\">");
Write(Language.Back);
WriteLiteral("</a>\r\n<form id=\"frmCalendar\" method=\"post\" action=\"");
Write(Url.Action("SaveCalendar", "WorkingDays"));
WriteLiteral("\">\r\n    <input type=\"hidden\" name=\"ID\" value=\"");
Write(Model.ID);
WriteLiteral("\" />\r\n    <label>");
Write(Language.CalendarName);
// maxlength limits only what the browser lets the user type; it does not limit what may be posted.
WriteLiteral(" <input class=\"form-control\" type=\"text\" name=\"Name\" maxlength=\"50\" value=\"");
Write(Model.Name);
WriteLiteral("\" /></label>\r\n    <button type=\"submit\" class=\"btn btn-primary\">");
Write(Language.Rename);
WriteLiteral("</button>\r\n</form>\r\n<form id=\"frmWorkingDay\" method=\"post\" action=\"");
Write(Url.Action("SaveWorkingDay", "WorkingDays"));
WriteLiteral("\">\r\n    <input type=\"hidden\" name=\"calendarID\" value=\"");
Write(Model.ID);
WriteLiteral("\" />\r\n    <input type=\"hidden\" name=\"id\" value=\"0\" />\r\n    <label>");
Write(Language.Day);
WriteLiteral(" <input class=\"form-control\" type=\"date\" name=\"day\" /></label>\r\n    <label>");
Write(Language.Value);
// The browser accepts values on the 0.1 step from 0 upward, with 1 prefilled: 0.5 passes, 0.05 and
// -1 are rejected before posting.
WriteLiteral(" <input class=\"form-control\" type=\"number\" name=\"value\" step=\"0.1\" min=\"0\" value=\"1\" /></label>\r\n    <button type=\"submit\" class=\"btn btn-primary\">");
Write(Language.Save);
WriteLiteral("</button>\r\n</form>\r\n<button class=\"btn btn-default\" data-id=\"btnDelete\" data-url=\"");
Write(Url.Action("DeleteWorkingDay", "WorkingDays"));
WriteLiteral("\">");
Write(Language.Delete);
WriteLiteral("</button>\r\n<div data-id=\"grid\" data-url=\"");
// calendarID is added to the generated URL, so the grid is tied to this calendar, for example
// calendarID=7 for ID 7.
Write(Url.Action("WorkingDayGrid", "WorkingDays", new { calendarID = Model.ID }));
WriteLiteral("\"></div>\r\n");
        }
    }
}
#pragma warning restore 1591
