/*
 * Writes a new-calendar form, a delete button and an empty grid placeholder. The grid's rows are
 * not rendered by this page, whose div only carries the CalendarGrid address in data-url. The
 * posted field names are capitalised (ID, Name, StartYear, EndYear, ExcludeWeekends), unlike the
 * lowercase names on the other pages.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.Models.Master;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The working-day calendars (Administration HomeController.WorkingDays, DorlavexMaster): the grid of calendars that
    /// Home/CalendarGrid fills (each name a link to WorkingDays/Index), a new calendar posted to WorkingDays/SaveCalendar
    /// (ID 0, its name, first and last year, weekends excluded or not) and the grid's selection deleted through
    /// WorkingDays/DeleteCalendar.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Administration/Views/Home/WorkingDays.cshtml")]
    public class _Page_Areas_Administration_Views_Home_WorkingDays_cshtml : System.Web.Mvc.WebViewPage<DorlavexMaster>
    {
        public _Page_Areas_Administration_Views_Home_WorkingDays_cshtml()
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
    ViewBag.Title = Language.WorkingDayCalendars;

WriteLiteral("<h1>");
Write(Language.WorkingDayCalendars);
WriteLiteral("</h1>\r\n<form id=\"frmCalendar\" method=\"post\" action=\"");
Write(Url.Action("SaveCalendar", "WorkingDays"));
WriteLiteral("\">\r\n    <h2>");
Write(Language.NewCalendar);
// ID is fixed at 0, so this form as written always posts 0.
WriteLiteral("</h2>\r\n    <input type=\"hidden\" name=\"ID\" value=\"0\" />\r\n    <label>");
Write(Language.Name);
WriteLiteral(" <input class=\"form-control\" type=\"text\" name=\"Name\" maxlength=\"50\" /></label>\r\n    <label>");
Write(Language.StartYear);
// The year inputs have no min or max, so nothing here stops an end year before the start year or
// an empty year.
WriteLiteral(" <input class=\"form-control\" type=\"number\" name=\"StartYear\" /></label>\r\n    <label>");
Write(Language.EndYear);
// Ticked by default. Unticking it posts no ExcludeWeekends field at all rather than "false".
WriteLiteral(" <input class=\"form-control\" type=\"number\" name=\"EndYear\" /></label>\r\n    <label><input type=\"checkbox\" name=\"ExcludeWeekends\" value=\"true\" checked=\"checked\" /> ");
Write(Language.ExcludeWeekends);
WriteLiteral("</label>\r\n    <button type=\"submit\" class=\"btn btn-primary\">");
Write(Language.Save);
WriteLiteral("</button>\r\n</form>\r\n<button class=\"btn btn-default\" data-id=\"btnDelete\" data-url=\"");
Write(Url.Action("DeleteCalendar", "WorkingDays"));
WriteLiteral("\">");
Write(Language.Delete);
// The div is written empty, and its only content is the grid source address in data-url.
WriteLiteral("</button>\r\n<div data-id=\"grid\" data-url=\"");
Write(Url.Action("CalendarGrid", "Home"));
WriteLiteral("\"></div>\r\n");
        }
    }
}
#pragma warning restore 1591
