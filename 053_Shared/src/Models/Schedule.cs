using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Shared.Models
{
    /// <summary>
    /// When something runs, stored as JSON. Trigger names the ID of the item to run next when this
    /// one finishes; SleepFrom, SleepTo and SleepOnWeekends mark times it must not run.
    /// </summary>
    public class Schedule
    {
        public string Frequency { get; set; }
        public TimeSpan? Time { get; set; }
        public int? DayOfMonth { get; set; }
        public string Timezone { get; set; }
        public int? Trigger { get; set; }
        public TimeSpan? SleepFrom { get; set; }
        public TimeSpan? SleepTo { get; set; }
        public bool SleepOnWeekends { get; set; }

        /// <summary>
        /// Null, empty or whitespace JSON gives null; malformed JSON throws from Json.NET.
        /// </summary>
        public static Schedule FromJson(string json)
        {
            return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<Schedule>(json);
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// True when giving the item with this ID this schedule would make a cycle of triggers:
        /// following Trigger from this schedule through the others' schedules (the item's own
        /// stored schedule is replaced by this one) reaches an item already passed.
        /// </summary>
        public bool DoesTriggerInfiniteLoop(int id, IEnumerable<(int ID, Schedule Schedule)> schedules)
        {
            var triggers = (schedules ?? Enumerable.Empty<(int ID, Schedule Schedule)>())
                .Where(s => s.ID != id)
                .GroupBy(s => s.ID)
                .ToDictionary(g => g.Key, g => g.First().Schedule?.Trigger);
            triggers[id] = Trigger;

            var visited = new HashSet<int> { id };
            var next = Trigger;
            while (next.HasValue)
            {
                if (!visited.Add(next.Value))
                {
                    return true;
                }

                next = triggers.TryGetValue(next.Value, out var trigger) ? trigger : null;
            }

            return false;
        }
    }
}
