using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.Exceptions;
using Shared.Validation;
using EFWorkingDay = Dorlavex.Master.Entities.WorkingDay;
using WorkingDay = Dorlavex.Master.Models.WorkingDay;
using CustomPeriod = Dorlavex.Master.Models.CustomPeriod;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Provides queries and commands for working with the working days of calendars.
    /// </summary>
    public class WorkingDayContext : EntityContext<WorkingDay, EFWorkingDay>, IWorkingDayContext
    {
        private IMasterEntities MasterEntities { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkingDayContext"/> class.
        /// </summary>
        /// <param name="masterEntities"></param>
        public WorkingDayContext(IMasterEntities masterEntities)
            : base(masterEntities)
        {
            MasterEntities = masterEntities;
        }

        /// <summary>
        /// Creates the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        public void Create(WorkingDay model)
        {
            // Validation runs before any entity is built, so an invalid model throws
            // NotValidException and nothing is added to the set.
            Validate(model);

            var entity = new EFWorkingDay();
            MapModelToEntity(model, entity);

            MasterEntities.WorkingDays.Add(entity);
            MasterEntities.SaveChanges();
            // SaveChanges assigns the database key to the entity, so the model only gets its ID
            // after the save; reading entity.ID before this line would give the unsaved default.
            model.ID = entity.ID;
        }

        /// <summary>
        /// Deletes a working day
        /// </summary>
        /// <param name="id">The ID of the working day</param>
        public void Delete(int id)
        {
            var entity = GetEntityByID(id);
            MasterEntities.WorkingDays.Remove(entity);
            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Gets all working days in a calendar.
        /// </summary>
        /// <param name="calendarID">The ID of the calendar.</param>
        /// <returns></returns>
        public IEnumerable<WorkingDay> GetAllForCalendar(int calendarID)
        {
            var workingDays = GetWorkingDaysForCalendar(calendarID);
            return CreateModelsFromEntities(workingDays);
        }

        /// <summary>
        /// Gets a working day by its ID.
        /// </summary>
        /// <param name="id">The ID of the working day.</param>
        /// <returns></returns>
        public WorkingDay GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }
        /// <summary>
        /// Updates the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        public void Update(WorkingDay model)
        {
            // Validation runs before the entity is loaded, so an invalid model fails without
            // touching the tracked entity.
            Validate(model);

            var entity = GetEntityByID(model.ID);
            // Mapping onto the tracked entity is what SaveChanges persists; no Add or Attach is
            // needed for an update.
            MapModelToEntity(model, entity);
            MasterEntities.SaveChanges();
        }

        public class StartEndDateTime{
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
        }

        public class MinMaxWorkingDay{
            public DateTime? Min;
            public DateTime? Max;
        }

        /// <summary>
        ///  Return the earliest and latest working day of a calendar, or nulls if it has no working days
        /// </summary>
        /// <param name="calendarID">The ID of the calendar.</param>
        /// <returns></returns>
        public MinMaxWorkingDay GetStartAndEndDateForCalendar(int calendarID)
        {
            // The sequence is enumerated up to three times below (Count, Min, Max), which may
            // rebuild the models each time.
            var workingDaysForCalendar = GetAllForCalendar(calendarID);

            // Min and Max throw on an empty sequence, so the empty calendar must be caught first
            // and mapped to null bounds instead.
            if(workingDaysForCalendar.Count() > 0){
                DateTime minDataExtractStartDate =
                    workingDaysForCalendar.Min(wd => wd.Day);

                DateTime maxDataExtractStartDate =
                    workingDaysForCalendar.Max(wd => wd.Day);

                // Both bounds come from the same set, so Min is never later than Max; a single
                // working day gives Min equal to Max.
                return new MinMaxWorkingDay()
                {
                    Min = minDataExtractStartDate,
                    Max = maxDataExtractStartDate
                };
            }

            return new MinMaxWorkingDay()
            {
                Min = null,
                Max = null
            };

        }


        /// <summary>
        /// Gets all working days for a calendar between a time period.
        /// If start or end are not set then the period won't be restricted by that setting.
        /// </summary>
        /// <param name="calendarID">The calendar id to get working days for.</param>
        /// <param name="start">The start date to get working days from.</param>
        /// <param name="end">The end date to get working days to.</param>
        /// <returns></returns>
        /// <example>Gets all working days for a calendar.</example>
        /// <example>Gets working days for a calendar that's after the start date.</example>
        /// <example>Gets working days for a calendar that's between a start and end date (inclusive).</example>
        public IEnumerable<WorkingDay> GetForCalendarAndPeriodRange(int calendarID, DateTime? start, DateTime? end)
        {
            // The filters are added to an IQueryable, so Entity Framework turns them into a single
            // SQL query and only matching rows are loaded.
            var entities = GetWorkingDaysForCalendar(calendarID);

            if (start.HasValue)
            {   // refine the query from the single hit of having to load entire table to just ones that we're interested in
                // The comparison includes the start, and the time of day counts: a start of 5 Dec
                // 10:00 leaves out a working day stored as 5 Dec 00:00.
                entities = entities.Where(workingDay => workingDay.Day >= start);
            }

            if (end.HasValue)
            {   // refine the query from the single hit of having to load entire table to just ones that we're interested in
                // The end is inclusive too, but an end of 31 Dec 00:00 keeps only working days
                // stored at midnight or earlier that day.
                entities = entities.Where(workingDay => workingDay.Day <= end);
            }

            return CreateModelsFromEntities(entities);
        }

        /// <summary>
        /// Take a list of CustomPeriods and prunes them to the ones that just lie within a start and end date.
        /// </summary>
        /// <param name="customPeriod">The custom periods to use for the filtering. e.g. Current Month</param>
        /// <param name="start">The start date to filter to. e.g. December 01</param>
        /// <param name="end">The end date to filter to. e.g. December 31</param>
        /// <returns>The CustomPeriods that lie within the range.</returns>
        /// <example>ReturnCustomPeriodsInRange(customPeriods, month.First, month.Last) would return just December</example>
        public IEnumerable<CustomPeriod> ReturnCustomPeriodsInRange(IEnumerable<CustomPeriod> customPeriod, DateTime start, DateTime end)
        {
            
            // A period is kept only if it lies wholly inside the range; one that overlaps just one
            // edge is dropped. The filter is deferred and runs only when the result is enumerated.
            customPeriod = customPeriod.Where(cp => cp.StartAt >= start);
            customPeriod = customPeriod.Where(cp => cp.EndAt <= end);

           
           
            return customPeriod;
        }

        /// <summary>
        ///  Return a start and end datetime based on an input month and year
        /// </summary>
        /// <param name="month"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        /// <example>Return a start and end datetime based on an input month and year</example>
        public StartEndDateTime ConvertMonthAndyearIntoStartAndEndDateTime(int month, int year)
        {
            // month must be 1 to 12 and year 1 to 9999, otherwise the DateTime constructor throws
            // ArgumentOutOfRangeException.
            var firstMonthInRange = new DateTime(year, month, 1);
            // DaysInMonth accounts for leap years: month 2 of 2020 gives 29, so End is 29 Feb 2020
            // 00:00.
            var lastDayOfTheMonth = DateTime.DaysInMonth(year, firstMonthInRange.Month);
            // End is midnight at the start of the last day, so any comparison with End that
            // includes times later that day leaves them out.
            var lastMonthInRange = new DateTime(year, month, lastDayOfTheMonth);

            return new StartEndDateTime()
            {
                Start = firstMonthInRange,
                End = lastMonthInRange
            };
        }

        /// <summary>
        /// Return a start and end datetime based on an input year
        /// </summary>
        /// <param name="year"></param>
        /// <returns></returns>
        /// <example>Return a start and end datetime based on an input year</example>
        public StartEndDateTime ConvertYearIntoStartAndEndDateTime(int year)
        {
            var firstMonthInRange = new DateTime(year, 01, 01);
            // As with the month range, End is 31 Dec at 00:00 rather than the end of that day.
            var lastMonthInRange = new DateTime(year, 12, 31);

            return new StartEndDateTime()
            {
                Start = firstMonthInRange,
                End = lastMonthInRange
            };
        }

        /// <summary>
        /// Return a list of years as a DateTime based on a range provided.
        /// Create a datetime from a starting date that's just the start of its month e.g. 01/01/2019 00:00:00
        /// Return that date and add one year. 
        /// Do until the loop date is greater than that of the end date
        /// </summary>
        /// <param name="startDate">Start the loop from this date</param>
        /// <param name="endDate">End the loop at this date</param>
        /// <example>Return a list of years from 1-1-2016 to 1-1-2020</example>
        public IEnumerable<DateTime> FindYearsBetweenStartAndEnd(DateTime startDate, DateTime endDate)
        {
            
            // Only the day is reset to 1; the start month is kept, so a start of 15 Mar 2016
            // yields 1 Mar 2016, 1 Mar 2017, and so on.
            var iterator = new DateTime(startDate.Year, startDate.Month, 1);
            var limit = endDate;

            // The limit is inclusive and compared with full time: years from 15 Mar 2016 to 1 Mar
            // 2018 give 2016, 2017 and 2018, but an end of 28 Feb 2018 stops after 2017. An end
            // before the start yields nothing.
            while (iterator <= limit)
            {
                yield return new DateTime(iterator.Year, iterator.Month, 1);
                iterator = iterator.AddYears(1);
            }
        }

        /// <summary>
        /// Return a list of the months as a DateTime based on a range provided
        /// Create a datetime from a starting date that's just the start of its month e.g. 01/01/2019 00:00:00
        /// Return that date and then add one month. 
        /// Do until the loop date is greater than that of the end date
        /// </summary>
        /// <param name="startDate">Start the loop from this date</param>
        /// <param name="endDate">End the loop at this date</param>
        /// <example>Return a list of months from 1-1-2016 to 1-1-2020</example>
        public IEnumerable<DateTime> FindMonthsBetweenStartAndEnd(DateTime startDate, DateTime endDate)
        {
            
            // Snapping to the 1st keeps AddMonths from clamping the day: starting from 31 Jan
            // would otherwise move on to 28 Feb and then stay on day 28.
            var iterator = new DateTime(startDate.Year, startDate.Month, 1);
            var limit = endDate;

            // From 15 Jan 2020 to 10 Mar 2020 this yields 1 Jan, 1 Feb and 1 Mar; the iteration is
            // lazy and runs again each time the result is enumerated.
            while (iterator <= limit)
            {
                yield return new DateTime(iterator.Year, iterator.Month, 1);
                iterator = iterator.AddMonths(1);
            }
        }

        #region Helpers

        private IQueryable<EFWorkingDay> GetWorkingDaysForCalendar(int calendarID)
        {
            // The query stays as an IQueryable so callers can add more filters before it runs in
            // the database.
            return MasterEntities.WorkingDays.Where(wd => wd.CalendarID == calendarID);
        }

        private void Validate(WorkingDay model)
        {
            var validationMessages = ValidateModel(model);

            if (validationMessages.Any())
            {
                // The report uses the model's own ID, which is the unsaved default when the model
                // comes from Create.
                throw new NotValidException(new Report("WorkingDay", model.ID.ToString(), validationMessages));
            }
        }

        #endregion
    }
}
