/*
 * Turns a rolling history setting into the transaction date range for a build. The range always
 * ends at Shared.Constants.MaxTransactionDate. Its start is counted back Duration months or years
 * from the build start time, then snapped to the first day of that month or year.
 */
using System;
using Newtonsoft.Json;
using Shared.Time;

namespace Dorlavex.Master.Models.Project
{

    public class RollingHistoryConfiguration : IRollingHistoryConfiguration
    {
        [JsonProperty("type")]
        public RollingHistoryTypes Type { get; set; }

        [JsonProperty("duration")]
        public int Duration { get; set; }

        public DateRange GetDateRange(DateTimeOffset buildStartTime)
        {
            return new DateRange(GetStartDate(buildStartTime), Shared.Constants.MaxTransactionDate);
        }

        private DateTime GetStartDate(DateTimeOffset buildStartTime)
        {
            // Any negative Duration skips the calculation and starts the range at the earliest
            // transaction date.
            if (Duration < 0)
                return Shared.Constants.MinTransactionDate;
            
            var calculatedMinimumDate = GetCalculatedMinimumDate(buildStartTime);
            
            // Keeps the start from falling before the earliest allowed transaction date.
            return calculatedMinimumDate > Shared.Constants.MinTransactionDate ? calculatedMinimumDate : Shared.Constants.MinTransactionDate;
        }

        private DateTime GetCalculatedMinimumDate(DateTimeOffset buildStartTime) => Type switch
        {
            RollingHistoryTypes.Month => GetStartForMonthType(buildStartTime),
            RollingHistoryTypes.Year => GetStartForYearType(buildStartTime),
            _ => Shared.Constants.MinTransactionDate,
        };

        /// <summary>
        /// Takes the year from the offset's own clock; Duration 2 always gives the first of January
        /// two years before the build's year.
        /// </summary>
        private DateTime GetStartForYearType(DateTimeOffset buildStartTime) => new DateTime(buildStartTime.AddYears(-Duration).Year, 1, 1);

        private DateTime GetStartForMonthType(DateTimeOffset buildStartTime)
        {
            // A build in May with Duration 3 lands in February and starts on its first day;
            // Duration 0 gives the first of the build's month.
            var calculatedTime = buildStartTime.AddMonths(-Duration);
            return new DateTime(calculatedTime.Year, calculatedTime.Month, 1);
        }
    }
}
