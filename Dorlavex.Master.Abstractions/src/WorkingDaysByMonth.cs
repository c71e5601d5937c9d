using System.Collections.Generic;

namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// The working days of one calendar month.
    /// </summary>
    public class WorkingDaysByMonth
    {
        public int Month { get; set; }

        public int Year { get; set; }

        public IEnumerable<WorkingDayValue> WorkingDays { get; set; }
    }
}
