using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.Calendars
{
    /// <summary>
    /// Provides the usage details for the requested calendars.
    /// </summary>
    public interface ICalendarUsageProvider
    {
        /// <summary>
        /// Gets the usage details for the specified calendars.
        /// </summary>
        /// <param name="calendarIDs">The calendar IDs to retrieve usage details for.</param>
        /// <returns>The calendar usage details.</returns>
        IEnumerable<CalendarUsageDetails> GetCalendarUsage(IEnumerable<int> calendarIDs);
    }
}
