/*
 * WorkingDay records per calendar: CRUD, listing, start and end dates, and retrieval within an
 * optional date range. Date helpers filter custom periods to a range, turn a month and year or a
 * year into start and end times, and list the years or months between two dates.
 */
using System.Collections.Generic;
using System;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    public interface IWorkingDayContext
    {
        void Create(WorkingDay model);
        
        void Delete(int id);

        IEnumerable<WorkingDay> GetAllForCalendar(int calendarID);

        WorkingDay GetByID(int id);

        void Update(WorkingDay model);

        /// <summary>
        /// This and the month and year converters return types nested in the WorkingDayContext
        /// class.
        /// </summary>
        WorkingDayContext.MinMaxWorkingDay GetStartAndEndDateForCalendar(int calendarID);

        /// <summary>
        /// start and end are nullable here, unlike the fixed DateTime range of
        /// ReturnCustomPeriodsInRange.
        /// </summary>
        IEnumerable<WorkingDay> GetForCalendarAndPeriodRange(int calendarID, DateTime? start, DateTime? end);

        IEnumerable<CustomPeriod> ReturnCustomPeriodsInRange(IEnumerable<CustomPeriod> customPeriod, DateTime start, DateTime end);

        WorkingDayContext.StartEndDateTime ConvertMonthAndyearIntoStartAndEndDateTime(int month, int year);
        
        WorkingDayContext.StartEndDateTime ConvertYearIntoStartAndEndDateTime(int year);

        IEnumerable<DateTime> FindYearsBetweenStartAndEnd(DateTime startDate, DateTime endDate);

        IEnumerable<DateTime> FindMonthsBetweenStartAndEnd(DateTime startDate, DateTime endDate);
    }
}
