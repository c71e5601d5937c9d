/*
 * Groups a calendar's working days by month and year and returns one list of day values per month,
 * with a null Value reported as 0. The same month in different years forms separate groups. The
 * query is built on the IDbSet and runs only when the result is enumerated.
 */
namespace Dorlavex.Master.ETL.Interfacing
{
	using System.Collections.Generic;
	using System.Data.Entity;
	using System.Linq;
	using Dorlavex.Master.Abstractions;
	using Dorlavex.Master.Entities;

	public class WorkingDaysAPI : IWorkingDaysAPI
	{
		public WorkingDaysAPI(IDbSet<WorkingDay> workingDays) => WorkingDays = workingDays;

		private IDbSet<WorkingDay> WorkingDays { get; }

		public IEnumerable<WorkingDaysByMonth> GetWorkingDaysByMonthForCalendar(int calendarID) => WorkingDays
			.Where(workingDay => workingDay.CalendarID == calendarID)
			.GroupBy(
				workingDay => new { Month = workingDay.Day.Month, Year = workingDay.Day.Year },
				(key, grouping) => new WorkingDaysByMonth
				{
					Month = key.Month,
					Year = key.Year,
					WorkingDays = grouping.Select(workingDay => new WorkingDayValue
					{
						Day = workingDay.Day,
						Value = workingDay.Value == null ? 0 : (decimal)workingDay.Value,
					})
				});
	}
}
