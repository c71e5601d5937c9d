/*
 * Entity for one named custom period from StartAt to EndAt within a CustomYear, belonging to one
 * CustomPeriodType.
 */
using System;

namespace Dorlavex.Models.Master
{
    public class CustomPeriod
    {
        public int ID { get; set; }

        public int CustomPeriodTypeID { get; set; }

        public string Name { get; set; }

        public DateTime StartAt { get; set; }

        public DateTime EndAt { get; set; }

        public int CustomYear { get; set; }

        public virtual CustomPeriodType CustomPeriodType { get; set; }
    }
}
