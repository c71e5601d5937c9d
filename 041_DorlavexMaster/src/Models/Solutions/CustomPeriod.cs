/*
 * Holds one named custom period with its start and end times and its custom year.
 */
using System;

namespace Dorlavex.Master.Models.Solutions
{
    public class CustomPeriod
    {
        public int CustomYear { get; set; }

        public DateTime EndAt { get; set; }

        public string Name { get; set; }

        public DateTime StartAt { get; set; }
    }
}
