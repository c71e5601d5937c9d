/*
 * Read-only calendar endpoints built on injected calendar, working-day and custom-period contexts.
 * The summary action walks every calendar and groups that calendar's working days within start and
 * end by month, year or named custom period. For each period it returns either a summed count or a
 * per-day map. The other two actions list calendars with their first and last working-day dates,
 * and return raw working days for one calendar. The class derives from ApiController rather than
 * BaseApiController, so it has no AppContext and uses LegacyExceptionFilter on the summary and
 * list actions.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Models;
using Shared.Exceptions;
using Shared.Web.ActionFilters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Dorlavex.Controllers.API
{
    [OperationNamingAttribute]
    public class CalendarController : ApiController
    {
        public CalendarController(ICalendarContext calendarContext, IWorkingDayContext workingDayContext, ICustomPeriodTypeContext customPeriodTypeContext, ICustomPeriodContext customPeriodContext)
        {
            Calendar = calendarContext;
            WorkingDay = workingDayContext;
            CustomPeriodType = customPeriodTypeContext;
            CustomPeriod = customPeriodContext;
        }

        private ICalendarContext Calendar { get; }

        private IWorkingDayContext WorkingDay { get; }

        private ICustomPeriodTypeContext CustomPeriodType { get; }

        private ICustomPeriodContext CustomPeriod { get; }

        /// <summary>
        /// Gets a working day summary per period for each calendar
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/calendars/working-days/summary")]
        [LegacyExceptionFilter]
        public List<CalendarWorkingDaysSummary> GetPeriodTypeWorkingDaySummary([FromUri]string periodType, [FromUri]DateTime start, [FromUri]DateTime end, [FromUri]bool listOfDays = false)
        {
            // One entry is added per calendar. If Calendar.GetAll returns none, the list comes
            // back empty and periodType is never checked, not even "Day".
            var returnedCalendars = new List<CalendarWorkingDaysSummary>();

            foreach (var calendar in Calendar.GetAll())
            {
                var returnedCal = new CalendarWorkingDaysSummary
                {
                    ID = calendar.ID,
                    Name = calendar.Name,
                    PeriodType = periodType
                };

                // do month check
                switch (periodType)
                {
                    case "Day":
                        throw new NotValidException(null, null, "Day period type is not supported");

                    case "Month":
                        {
                            // month check, we only do month stuff here.
                            var monthsBetweenStartAndEnd = WorkingDay.FindMonthsBetweenStartAndEnd(start, end);

                            // listOfDays selects which of the two result maps is filled; the other
                            // stays null.
                            if (listOfDays)
                            {
                                // Outer keys are "yyyy-MM" (for example "2021-03") and inner keys
                                // are "yyyy-MM-dd". ToDictionary throws ArgumentException on a
                                // repeated key, so two working-day rows for the same date in a
                                // month fail the request.
                                returnedCal.ListOfWorkingDaysInPeriod = monthsBetweenStartAndEnd.ToDictionary(
                                                monthAndYear => monthAndYear.ToString("yyyy-MM"),
                                               monthAndYear =>
                                               GetMatchingWorkingDaysForMonth(monthAndYear.Month, monthAndYear.Year, calendar.ID).ToDictionary(
                                                    mwd => mwd.Day.ToString("yyyy-MM-dd"),
                                                   mwd => mwd.Value.GetValueOrDefault()));
                            }
                            else
                            {
                                // A null day value counts as zero, so days valued 1, 0.5 and null
                                // in one month give that month a count of 1.5.
                                returnedCal.PeriodAndCount = monthsBetweenStartAndEnd.ToDictionary(
                                                monthAndYear => monthAndYear.ToString("yyyy-MM"),
                                               monthAndYear =>
                                               GetMatchingWorkingDaysForMonth(monthAndYear.Month, monthAndYear.Year, calendar.ID).Select(
                                                    wd => wd.Value.GetValueOrDefault()).Sum());
                            }

                            returnedCalendars.Add(returnedCal);
                            break;
                        }
                    case "Year":
                        {
                            // Same shape as the month case but with "yyyy" keys. Each year's days
                            // come from GetMatchingWorkingDaysForYear for this calendar.
                            var yearsBetweenStartAndEnd = WorkingDay.FindYearsBetweenStartAndEnd(start, end);

                            if (listOfDays)
                            {
                                returnedCal.ListOfWorkingDaysInPeriod = yearsBetweenStartAndEnd.ToDictionary(
                                                d => d.ToString("yyyy"),
                                               date =>
                                               GetMatchingWorkingDaysForYear(date.Year, calendar.ID).ToDictionary(
                                                    mwd => mwd.Day.ToString("yyyy-MM-dd"),
                                                   mwd => mwd.Value.GetValueOrDefault()));
                            }
                            else
                            {
                                returnedCal.PeriodAndCount = yearsBetweenStartAndEnd.ToDictionary(
                                                d => d.ToString("yyyy"),
                                               date =>
                                               GetMatchingWorkingDaysForYear(date.Year, calendar.ID).Select(
                                                    wd => wd.Value.GetValueOrDefault()).Sum());
                            }

                            returnedCalendars.Add(returnedCal);
                            break;
                        }

                    default:
                        {
                            var customPeriodType = CustomPeriodType.GetByName(periodType);
                            if (customPeriodType == null)
                            {
                                throw new NotValidException(null, null, "Custom period type " + periodType + " doesnt exist");
                            }

                            // All periods of the type are loaded, then narrowed to the requested
                            // start and end by ReturnCustomPeriodsInRange.
                            var customPeriodsForType = CustomPeriod.GetAllForPeriodType(customPeriodType.ID);

                            var customPeriodsInbetweenStartAndEnd = WorkingDay.ReturnCustomPeriodsInRange(customPeriodsForType, start, end);

                            if (listOfDays)
                            {
                                // Custom periods are keyed by Name, so two periods in range with
                                // the same name make ToDictionary throw. Each period's days are
                                // fetched from its own StartAt to EndAt instead of a computed
                                // month or year range.
                                returnedCal.ListOfWorkingDaysInPeriod = customPeriodsInbetweenStartAndEnd.ToDictionary(cp => cp.Name,
                                                cp => WorkingDay.GetForCalendarAndPeriodRange(calendar.ID, cp.StartAt, cp.EndAt)
                                                        .ToDictionary(
                                                            mwd => mwd.Day.ToString("yyyy-MM-dd"),
                                                        mwd => mwd.Value.GetValueOrDefault()));
                            }
                            else
                            {
                                // Sums each period's day values with null treated as zero, as in
                                // the month and year cases.
                                returnedCal.PeriodAndCount = customPeriodsInbetweenStartAndEnd.ToDictionary(cp => cp.Name,
                                                cp => WorkingDay.GetForCalendarAndPeriodRange(calendar.ID, cp.StartAt, cp.EndAt).Select(
                                                    wd => wd.Value.GetValueOrDefault()).Sum());
                            }

                            returnedCalendars.Add(returnedCal);
                            break;
                        }
                }
            }

            return returnedCalendars;
        }

        /// <summary>
        /// Gets the working days for a particular month
        /// </summary>
        /// <param name="month"></param>
        /// <param name="year"></param>
        /// <param name="calendarID"></param>
        /// <returns></returns>
        private IEnumerable<WorkingDay> GetMatchingWorkingDaysForMonth(int month, int year, int calendarID)
        {
            // The working-day context builds the month range, and the same context's query then
            // filters this calendar's days to that range.
            var range = WorkingDay.ConvertMonthAndyearIntoStartAndEndDateTime(month, year);
            var matchingDays = WorkingDay.GetForCalendarAndPeriodRange(calendarID, range.Start, range.End);
            return matchingDays;
        }

        private IEnumerable<WorkingDay> GetMatchingWorkingDaysForYear(int year, int calendarID)
        {
            var range = WorkingDay.ConvertYearIntoStartAndEndDateTime(year);
            var matchingDays = WorkingDay.GetForCalendarAndPeriodRange(calendarID, range.Start, range.End);
            return matchingDays;
        }

        /// <summary>
        /// Gets a list of calendars
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/calendars")]
        [LegacyExceptionFilter]
        public List<CalendarResource> GetAll()
        {
            var returnedCalendars = new List<CalendarResource>();

            // Calendars are returned sorted by name, and each one needs its own
            // GetStartAndEndDateForCalendar call for its first and last working-day dates.
            foreach (var calendar in Calendar.GetAll().OrderBy(calendar => calendar.Name))
            {
                var minMaxDateForEachCalendar = WorkingDay.GetStartAndEndDateForCalendar(calendar.ID);
                var returnedCal = new CalendarResource
                {
                    ID = calendar.ID,
                    Name = calendar.Name,
                    Start = minMaxDateForEachCalendar.Min,
                    End = minMaxDateForEachCalendar.Max
                };
                returnedCalendars.Add(returnedCal);
            }

            return returnedCalendars;
        }

        // they list working days for a calendar, In here its defines its start and end date, allows us to filter the returned days.

        [Route("api/calendars/{calendarID}/working-days")]
        public IEnumerable<WorkingDay> GetWorkingDaysForCalendar(int calendarID, [FromUri]DateTime? start, [FromUri]DateTime? end)
        {
            // Null start or end is passed to GetForCalendarAndPeriodRange unchanged. The action
            // has no verb attribute, so Web API's naming convention (a name starting with Get)
            // makes it a GET.
            return WorkingDay.GetForCalendarAndPeriodRange(calendarID, start, end);
        }

        /// <summary>
        /// Entry returned by GetAll. Start and End hold the calendar's first and last working-day
        /// dates.
        /// </summary>
        public class CalendarResource
        {
            public DateTime? End { get; set; }

            public int ID { get; set; }

            public string Name { get; set; }

            public DateTime? Start { get; set; }

            public Dictionary<DateTime, decimal?> WorkingDays { get; set; }
        }

        /// <summary>
        /// Result entry of the summary action. PeriodAndCount maps a period key to its summed
        /// working days, and ListOfWorkingDaysInPeriod maps it to "yyyy-MM-dd" day values; only one
        /// of the two is set per request.
        /// </summary>
        public class CalendarWorkingDaysSummary
        {
            public int ID { get; set; }

            public string Name { get; set; }

            public string PeriodType { get; set; }

            public Dictionary<string, decimal> PeriodAndCount { get; set; }

            public Dictionary<string, Dictionary<string, decimal>> ListOfWorkingDaysInPeriod { get; set; }
        }
    }
}
