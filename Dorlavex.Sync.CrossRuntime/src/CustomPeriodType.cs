using System.Collections.Generic;

namespace Dorlavex.Sync.CrossRuntime
{
    /// <summary>
    /// A user-defined period type (e.g. a 4-4-5 calendar) with its periods, as the sync runtime
    /// sees it. Items refer to it as the snapshot period "Custom - {Name}".
    /// </summary>
    public class CustomPeriodType
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public List<CustomPeriod> CustomPeriods { get; set; } = new List<CustomPeriod>();
    }
}
