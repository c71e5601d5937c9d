using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Represents a calendar for a seasonal rebate.
    /// </summary>
    public class CalendarData
    {
        /// <summary>
        /// The first month used in the calendar.
        /// </summary>
        public Month StartMonth { get; set; }

        /// <summary>
        /// A list of calendar values by month.
        /// </summary>
        public List<MonthValue> Values { get; set; }

        /// <summary>
        /// Deserializes a JSON string into a new CalendarData instance.
        /// </summary>
        /// <param name="json"></param>
        /// <returns>A CalendarData instance. May return null if json is null, empty, or whitespace.</returns>
        public static CalendarData FromJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<CalendarData>(json);
        }

        public decimal GetValueForMonth(Month month)
        {
            // Single throws unless Values holds exactly one entry for the month asked for.
            return Values.Single(v => v.Month == month).Value;
        }
        public decimal GetValueForMonth(int monthIndex)
        {
            // The index is cast straight to Month without a range check, so it must use the enum's
            // own numbering.
            return GetValueForMonth((Month)monthIndex);
        }

        /// <summary>
        /// Serializes this instance to a JSON string.
        /// </summary>
        /// <returns>The serialized JSON string</returns>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// One month's calendar value, looked up by Month in CalendarData.Values.
    /// </summary>
    public class MonthValue
    {
        public Month Month { get; set; }
        public decimal Value { get; set; }
    }
}
