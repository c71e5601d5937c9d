using System.Collections.Generic;

namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// The working days of a working-day calendar, grouped by month.
    /// </summary>
    public interface IWorkingDaysAPI
    {
        IEnumerable<WorkingDaysByMonth> GetWorkingDaysByMonthForCalendar(int calendarID);
    }
}
