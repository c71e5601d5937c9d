using System;
using Shared.Models;

namespace Shared.Helpers
{
    public interface IScheduleHelper
    {
        /// <summary>
        /// The next run of the schedule after now, in UTC.
        /// </summary>
        DateTime CalculateNextRun(Schedule schedule);
    }
}
