using System;

namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// How much of a working day a date counts as (0 for none).
    /// </summary>
    public class WorkingDayValue
    {
        public DateTime Day { get; set; }

        public decimal Value { get; set; }
    }
}
