using System;
using Newtonsoft.Json;

namespace Dorlavex.Sync.CrossRuntime
{
    /// <summary>
    /// One period of a custom period type; StartAt and EndAt are both inside the period.
    /// </summary>
    public class CustomPeriod
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int CustomYear { get; set; }

        public DateTime StartAt { get; set; }

        public DateTime EndAt { get; set; }

        /// <summary>
        /// Whole days covered, counting both the start and the end day.
        /// </summary>
        [JsonIgnore]
        public int Days => (EndAt.Date - StartAt.Date).Days + 1;
    }
}
