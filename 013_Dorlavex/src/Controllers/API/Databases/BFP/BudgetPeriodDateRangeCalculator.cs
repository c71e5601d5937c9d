/*
 * Turns a budget period type and a period string into a DateRange. Day, Month and Year periods are
 * parsed from the string in a fixed invariant format, and the end is the start moved on by one
 * unit. Custom periods are looked up in two steps: the custom period type by its name, then the
 * period by that type's ID and the period string. Every bad or unknown input becomes a
 * BadRequestException, so callers get a client error rather than a parse or null failure.
 */
using System.Globalization;
using Shared;
using Shared.Exceptions;
using Dorlavex.Master.BFP.Models;
using Dorlavex.Master.Contexts.Interfaces;
using Shared.Time;
using Shared.Extensions;

namespace Dorlavex.Controllers.API.Databases.BFP
{
    public class BudgetPeriodDateRangeCalculator : IBudgetPeriodDateRangeCalculator
    {
        public BudgetPeriodDateRangeCalculator(ICustomPeriodTypeContext customPeriodTypeContext, ICustomPeriodContext customPeriodContext)
        {
            CustomPeriodContext = customPeriodContext;
            CustomPeriodTypeContext = customPeriodTypeContext;
        }
        private ICustomPeriodTypeContext CustomPeriodTypeContext { get; }
        private ICustomPeriodContext CustomPeriodContext { get; }

        /// <summary>
        /// Each fixed type uses the period string itself as the start, and the end is one unit
        /// later. For example, Month with a "yyyy-MM" value for March gives midnight on the first
        /// of March as the start and midnight on the first of April as the end.
        /// </summary>
        public DateRange GetPeriodDateRange(BudgetPeriodType periodType, string period, string customPeriodName = null)
        {
            const string dailyPeriodFormat = "yyyy-MM-dd";
            const string monthlyPeriodFormat = "yyyy-MM";
            const string yearlyPeriodFormat = "yyyy";

            if (periodType == BudgetPeriodType.Day)
            {
                var periodStart = GetPeriodStartDate(period, dailyPeriodFormat);
                var periodEnd = periodStart.AddDays(1);

                return new DateRange(periodStart, periodEnd);
            }

            if (periodType == BudgetPeriodType.Month)
            {
                var periodStart = GetPeriodStartDate(period, monthlyPeriodFormat);
                var periodEnd = periodStart.AddMonths(1);

                return new DateRange(periodStart, periodEnd);
            }

            if (periodType == BudgetPeriodType.Year)
            {
                var periodStart = GetPeriodStartDate(period, yearlyPeriodFormat);
                var periodEnd = periodStart.AddYears(1);

                return new DateRange(periodStart, periodEnd);
            }

            if (periodType == BudgetPeriodType.Custom)
            {
                // The name is checked before any lookup, so a blank name never reaches the
                // contexts.
                if (string.IsNullOrWhiteSpace(customPeriodName))
                {
                    throw new BadRequestException("A custom period name must be specified when period type is custom");
                }
                var customType = CustomPeriodTypeContext.GetByName(customPeriodName);
                if (customType == null)
                {
                    throw new BadRequestException("Unknown custom period: " + customPeriodName);
                }
                // The period string is used here as the name of a period within the resolved
                // custom type, not as a date.
                var customPeriod = CustomPeriodContext.GetForPeriodTypeAndName(customType.ID, period);
                if (customPeriod == null)
                {
                    throw new BadRequestException("Unknown period name for custom period: " + period);
                }

                // EndAt is moved one day on before StartOfDay is applied, so the range runs past
                // the last stored custom day.
                return new DateRange(customPeriod.StartAt, customPeriod.EndAt.AddDays(1).StartOfDay());
            }

            // Reached by any enum value not handled above, such as an integer cast to
            // BudgetPeriodType.
            throw new BadRequestException($"Unknown period type: {periodType}");
        }

        /// <summary>
        /// TryParseExact with DateTimeStyles.None needs the exact format with no surrounding
        /// whitespace. A null or mismatched string returns false here, so it becomes a
        /// BadRequestException rather than a framework exception. Fields missing from the format
        /// default to the first day and midnight, so "yyyy" gives the first of January.
        /// </summary>
        private System.DateTime GetPeriodStartDate(string period, string format)
        {
            if (!System.DateTime.TryParseExact(period, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var periodStart))
            {
                throw new BadRequestException("Invalid period: " + period);
            }
            return periodStart;
        }
    }
}
