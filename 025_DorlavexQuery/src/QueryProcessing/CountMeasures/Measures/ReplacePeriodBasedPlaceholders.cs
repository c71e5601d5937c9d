/*
 * Fills the period tokens in a measure formula with whole numbers computed from the injected
 * period range. {PERIOD_COUNT} and {PERIOD_DAYS} count periods and days inclusively.
 * {PERIOD_START} and {PERIOD_END} give the day offsets of the range ends from 1900-01-01. Matching
 * is case-sensitive, and each token is replaced everywhere it occurs.
 */
using System;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Measures
{
    internal class ReplacePeriodBasedPlaceholders : IQueryHandler<ReplacePeriodBasedPlaceholdersQuery, string>
    {
        /// <summary>
        /// Day zero for the start and end tokens: a start moment of 1900-01-11 becomes 10.
        /// </summary>
        private static readonly NodaTime.LocalDate PeriodPlaceholderEpochDate = new NodaTime.LocalDate(1900, 1, 1);
        
        public ReplacePeriodBasedPlaceholders(PeriodStartAndEnd periodRange)
        {
            this.PeriodRange = periodRange;
        }
        
        private PeriodStartAndEnd PeriodRange { get; }
        
        public string Handle(ReplacePeriodBasedPlaceholdersQuery query)
        {
            var resolvedString = query.StringWithPotentialPlaceholders;

            resolvedString = ReplacePeriodCountPlaceholder(resolvedString);
            resolvedString = ReplacePeriodDaysPlaceholder(resolvedString);

            resolvedString = ReplacePeriodStartPlaceholder(resolvedString);
            resolvedString = ReplacePeriodEndPlaceholder(resolvedString);

            return resolvedString;
        }

        private string ReplacePeriodDaysPlaceholder(string toReplace)
        {
            // Adding one makes the count inclusive: 2024-01-01 to 2024-01-31 is 30 days apart,
            // which gives 31.
            var numberOfDays =
                GetNumberOfDaysBetweenMoments(this.PeriodRange.Start.Moment, this.PeriodRange.End.Moment) + 1;

            return toReplace.Replace("{PERIOD_DAYS}", numberOfDays.ToString());
        }
        
        private string ReplacePeriodCountPlaceholder(string toReplace)
        {
            // Inclusive count of ids: start id 10 and end id 12 give 12 - 10 + 1 = 3.
            var numberOfPeriods = this.PeriodRange.End.Id - this.PeriodRange.Start.Id + 1;

            return toReplace.Replace("{PERIOD_COUNT}", numberOfPeriods.ToString());
        }

        private string ReplacePeriodStartPlaceholder(string toReplace)
        {
            var currentPeriodStartInDays = GetNumberOfDaysBetweenMoments(PeriodPlaceholderEpochDate, this.PeriodRange.Start.Moment);

            return toReplace.Replace("{PERIOD_START}", currentPeriodStartInDays.ToString());
        }

        private string ReplacePeriodEndPlaceholder(string toReplace)
        {
            var currentPeriodEndInDays = GetNumberOfDaysBetweenMoments(PeriodPlaceholderEpochDate, this.PeriodRange.End.Moment);

            return toReplace.Replace("{PERIOD_END}", currentPeriodEndInDays.ToString());
        }

        /// <summary>
        /// Signed day count, negative when end lies before start.
        /// </summary>
        private int GetNumberOfDaysBetweenMoments(NodaTime.LocalDate start, NodaTime.LocalDate end)
        {
            var daysBetweenPeriods = NodaTime.Period.Between(start, end, NodaTime.PeriodUnits.Days);

            return daysBetweenPeriods.Days;
        }
    }
}
