/*
 * Administration endpoints for calendars and their per-day working values, each authorising
 * against "WorkingDays" first. Creating a calendar seeds a day of value 1 for every date in the
 * chosen years, skipping weekends unless told not to. Later calls add, change or remove single
 * days, and a grid and a month view read them back. Deleting calendars skips any that the usage
 * provider reports in use, and the reply lists both the deleted and the kept calendars.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using Dorlavex.Extensions;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Helpers.Calendars;
using Dorlavex.Master.Models;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Security.AntiForgery;
using Shared.Web;
using Calendar = Dorlavex.Master.Models.Calendar;

namespace Dorlavex.Areas.Administration.Controllers
{
	public class WorkingDaysController : BaseController
	{
		public WorkingDaysController(ICalendarContext calendarContext, IWorkingDayContext workingDayContext, ICalendarUsageProvider calendarUsageProvider)
		{
			DorlavexCalendar			= calendarContext;
			WorkingDay				= workingDayContext;
			CalendarUsageProvider	= calendarUsageProvider;
		}
		private ICalendarContext DorlavexCalendar { get; }
		private IWorkingDayContext WorkingDay { get; }
		private ICalendarUsageProvider CalendarUsageProvider { get; }
		
		[HttpPost, DorlavexAntiForgery]
		public JsonResult DeleteCalendar(List<int> calendars)
		{
			try
			{
				Authorise("WorkingDays");

				if (calendars == null)
				{
					return InvalidResult("Name", Language.NoIDsPassedToController);
				}
				
				// The set drops duplicates, and in-use IDs are removed from it; for example,
				// [3,5,5] with 5 in use deletes only 3.
				var deletableCalendarIDs = new HashSet<int>(calendars);
				var inUseCalendars       = CalendarUsageProvider.GetCalendarUsage(deletableCalendarIDs).ToList();
				foreach (var details in inUseCalendars)
				{
					deletableCalendarIDs.Remove(details.CalendarID);
				}
				
				foreach (var id in deletableCalendarIDs)
				{
					DorlavexCalendar.Delete(id);
				}
				
				return Json(new JsDeleteCalendarsResponse
				{
					DeletedCalendarIDs = deletableCalendarIDs,
					InUseCalendars = inUseCalendars.Select(details => new JsCalendarUsageDetails(details.CalendarID, details.CalendarName, details.DatabaseID, details.DatabaseName, details.StreamID, details.StreamName, details.DataItemID, details.DataItemName))
				});
			}
			catch (System.Exception ex)
			{
				return ExceptionResult(ex);
			}
		}

		[HttpPost, DorlavexAntiForgery]
		public JsonResult SaveCalendar(int ID, string Name, int? StartYear, int? EndYear, bool? ExcludeWeekends)
		{
			var workingDayValue = 1;

			try
			{
				Authorise("WorkingDays");

				var calendar = new Calendar
				{
					ID	= ID,
					Name= Name
				};

				if (calendar.ID == 0)
				{
					DorlavexCalendar.Create(calendar);
					// A null StartYear or EndYear throws here and becomes an error response, but
					// the calendar has already been created.
					var startYear = StartYear.Value;
					var endYear   = EndYear.Value;

					var startDate = new DateTime(startYear, 1, 1);
					var lastDate  = new DateTime(endYear, 12, 31);
					// Inclusive from 1 January of StartYear to 31 December of EndYear; an EndYear
					// before StartYear adds no days.
					for (var d = startDate; d <= lastDate; d = d.AddDays(1))
					{
						// False adds every day. For true or null, the comparison is false, so only
						// weekdays are added.
						if ((!ExcludeWeekends == true || (d.DayOfWeek != DayOfWeek.Sunday && d.DayOfWeek != DayOfWeek.Saturday)))
						{
							WorkingDay.Create(new Master.Models.WorkingDay
							{
								CalendarID	= calendar.ID,
								Day			= d,
								Value		= workingDayValue
							});
						}
					}
				}
				else
				{
					DorlavexCalendar.Update(calendar);
				}
				return Json(new { ID = calendar.ID });

			}
			catch (System.Exception ex)
			{
				return ExceptionResult(ex);
			}
		}

		[HttpGet]
		public JsonResult Calendar(int calendarID, int month, int year)
		{
			Authorise("WorkingDays");
			var calendar = DorlavexCalendar.GetByID(calendarID);

			List<object> dates = new List<object>();

			var minDate = new DateTime(year, month, 1).AddDays(-10);   //  Date range is to show extra
			var maxDate = new DateTime(year, month, 28).AddDays(10);   //  days for other months.

			foreach (var wd in WorkingDay.GetAllForCalendar(calendarID))
			{
				// Both bounds are strict; for February 2024 this keeps days after 22 January and
				// before 9 March.
				if (wd.Day.Ticks < maxDate.Ticks)
				{
					if (wd.Day.Ticks > minDate.Ticks)
					{
						dates.Add(new { ID = wd.ID, Day = wd.Day, Value = wd.Value } );
					}
				}
			}

			return JsonNetResult.Json(new { dates = dates });
		}

		[HttpPost, DorlavexAntiForgery]
		public JsonResult DeleteWorkingDay(List<int> ids)
		{
			try
			{
				Authorise("WorkingDays");
				if (ids == null || ids.Count == 0)
				{
					throw new System.Exception(Language.NoIDsPassedToController);
				}

				foreach (var wd in ids)
				{
					WorkingDay.Delete(wd);
				}
				
				return Json(new { });
			}
			catch (System.Exception ex)
			{
				// A failure whose message contains this text is answered as success. IDs deleted
				// before it stay deleted, and the IDs after it are not processed.
				return ex.Message.Contains("Sequence contains no elements") ? Json(new { }) : ExceptionResult(ex);
			}
		}

		public ActionResult Index(int id)
		{
			Authorise("WorkingDays");

			var calendar = DorlavexCalendar.GetByID(id);

			return View("Index", calendar);
		}
		
		[HttpPost, DorlavexAntiForgery]
		public JsonResult SaveWorkingDay(int calendarID, string day, int id, string value)
		{
			try
			{
				Authorise("WorkingDays");
				var workingDayValue = 0.1m;
				// Parsing uses the current culture, so the expected decimal separator depends on
				// it.
				if (!decimal.TryParse(value, out workingDayValue))
				{
					return InvalidResult("Value", Language.ValueMustBeANumber);
				}
				
				// Zero is refused only for a new day, because zero on an existing day means
				// delete.
				if (workingDayValue < 0 || (id == 0 && workingDayValue == 0))
				{
					return InvalidResult("Value", Language.WorkingDaysMustHaveAValueGreaterThan0);
				}

				var date = DateTime.ParseExact(day, "yyyy-MM-dd", CultureInfo.InvariantCulture);
				var workingDay = WorkingDay.GetAllForCalendar(calendarID).FirstOrDefault(wd => wd.Day == date);
				// A posted id of 0 for a date that already has a day is pointed at that day, so
				// saving a date twice updates it rather than adding a second row.
				if (id == 0 && workingDay != null)
				{
					id = workingDay.ID;
				}

				WorkingDay newWorkingDay;
				if (id == 0)
				{
					newWorkingDay = new Master.Models.WorkingDay
					{
						CalendarID	= calendarID,
						Day			= date,
						Value		= workingDayValue
					};
					WorkingDay.Create(newWorkingDay);
				}
				else
				{
					newWorkingDay = WorkingDay.GetByID(id);
					if (workingDayValue == 0)
					{
						WorkingDay.Delete(newWorkingDay.ID);
						// ID 0 in the reply signals that the day no longer exists.
						return Json(new { ID = 0, newValue = 0 });
					}
					newWorkingDay.Value = workingDayValue;
					WorkingDay.Update(newWorkingDay);
				}

				// newValue echoes the posted text, not the parsed decimal.
				return Json(new { ID = newWorkingDay.ID, newValue = value });
			}
			catch (System.Exception ex)
			{
				return ExceptionResult(ex);
			}
		}

		[HttpPost]
		public JsonResult WorkingDayGrid(Extensions.Table.Request request, int calendarID, int? year, int? month)
		{
			Authorise("WorkingDays");
			var calendar = DorlavexCalendar.GetByID(calendarID);

			var data = new System.Data.DataTable();
			data.Columns.Add("ID", typeof(int));
			data.Columns.Add("Day", typeof(string));
			data.Columns.Add("Value", typeof(decimal));
			
			foreach (var wd in WorkingDay.GetAllForCalendar(calendarID))
			{
				// A null or 0 year, or month below, means that part is not filtered.
				if (year != 0 && year != null)
				{
					if (!wd.Day.Year.Equals(year))
					{
						continue;
					}
				}

				if (month != 0 && month != null) 
				{
					if (!wd.Day.Month.Equals(month))
					{
						continue;
					}
				}
				
				var row = data.NewRow();
				row["ID"] = wd.ID;
				row["Day"] = wd.Day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
				row["Value"] = wd.Value;
				data.Rows.Add(row);
			}

			if (string.IsNullOrEmpty(request.SortColumn))
			{
				// Day is stored as yyyy-MM-dd text, so string order matches date order.
				request.SortColumn = "Day";
			}

			var dataTable = new Extensions.Table(data) { KeyField = "ID" };

			dataTable.Columns.Single((c) => c.Name == "ID").IsVisible									= false;
			dataTable.Columns.Single((c) => c.Name == "Day").Formatter = (row, name) => "<a>" + (string)row["Day"] + "</a>";
			dataTable.Columns.Single((c) => c.Name == "Day").Title										= Language.Day;
			dataTable.Columns.Single((c) => c.Name == "Value").Title									= Language.Value;

			return Json(dataTable.Process(data, request));
		}
	}
}
