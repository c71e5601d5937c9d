/*
 * Works out, from a build's start time, a cut-off day of month and three month indexes: this
 * month, the month before and the same month a year earlier. All values are fixed in the
 * constructor and only read back by the properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared;
using Shared.Extensions;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public class MTDTimes
    {
        private const int CUT_OFF_HOUR = 12;

        public MTDTimes(DateTimeOffset buildStartTime)
        {
            // Before noon the day before is used: 09:00 on the 15th gives CutOffDay 14, 13:00
            // gives 15, and 09:00 on the 1st moves the month indexes back a month too.
            var cutOffDateTime = buildStartTime.Hour < CUT_OFF_HOUR
                ? buildStartTime.AddDays(-1)
                : buildStartTime;

            CutOffDay = cutOffDateTime.Day;

            ThisMonthIndex = (cutOffDateTime.DateTime).NumberOfMonthsBetweenTwoDates(Shared.Constants.MinTransactionDate);
            LastMonthIndex = ThisMonthIndex - 1;
            ThisMonthLastYearIndex = ThisMonthIndex - 12;
        }

        public int CutOffDay { get; private set; }

        public IEnumerable<int> RelevantIndexCollection
        {
            get
            {
                return new List<int>
                {
                    ThisMonthIndex,
                    LastMonthIndex,
                    ThisMonthLastYearIndex
                };
            }
        }

        public string IndexesAsCommaSeparatedString
        {
            get { return string.Join(",", RelevantIndexCollection); }
        }

        public int LastMonthIndex { get; private set; }

        public int ThisMonthIndex { get; private set; }

        public int ThisMonthLastYearIndex { get; private set; }
    }
}
