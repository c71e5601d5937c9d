/*
 * Extension methods that turn an IDefinedPeriod's start and end settings into metadata Moments,
 * effective dates, moment sequences and display text for the current, previous, prior-previous and
 * budget periods. Current, previous and budget bounds are read by reflection from properties whose
 * names join a MomentPrefix and a MomentProperty. Each bound is then either computed as an offset
 * from a supplied date or taken from a stored actual date. Prior-previous bounds are derived
 * instead: the code counts the steps between the previous and current starts, then shifts the
 * previous period back by that count. Moment lists step between effective dates by year, month or
 * day, or filter the period type's stored moments, and the text helpers join moment names with
 * translation placeholder tokens.
 */
namespace Dorlavex.Query.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using static Dorlavex.Database.Constants;
    using Dorlavex.Database.Metadata;
    using Moment = Dorlavex.Database.Metadata.Moment;
    using Dorlavex.FS.Models;
    using static Dorlavex.QueryModels.QueryXml;

    using Shared.DateTimeProvider;

    public static class IDefinedPeriodExtensions
    {
        #region Moment Prefix & Property Constants

        /// <summary>
        /// Prefixes joined with a MomentProperty name to build the property names read by
        /// reflection, so each member must match a property on the concrete IDefinedPeriod type
        /// exactly; renaming one breaks that lookup.
        /// </summary>
        public enum MomentPrefix
        {
            CurrentStart,
            CurrentEnd,
            PreviousStart,
            PreviousEnd,
            BudgetStart,
            BudgetEnd
        }

        /// <summary>
        /// Suffixes for the reflective lookups; for example PreviousEnd joined with Offset reads
        /// the property named "PreviousEndOffset".
        /// </summary>
        public enum MomentProperty
        {
            IsOffset,
            Actual,
            Offset,
            OffsetType,
            OffsetPeriodTypeID
        }

        #endregion


        /// <summary>
        /// Resolves the current start and end moments and formats them through GeneratePeriodText;
        /// with isPointInTime only the end moment appears, behind an "as at" token.
        /// </summary>
        public static string CurrentPeriodText(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime offsetFromDate,
            bool isPointInTime = false)
        {
            Moment periodStart = definedPeriod.GetCurrentStartAsMetadataMoment(databaseMetadata, offsetFromDate);
            Moment periodEnd = definedPeriod.GetCurrentEndAsMetadataMoment(databaseMetadata, offsetFromDate);

            return GeneratePeriodText(periodStart, periodEnd, isPointInTime);
        }

        /// <summary>
        /// Wraps the token in tildes like the other placeholders in this class, so a later
        /// translation step can replace it alongside the moment name.
        /// </summary>
        private static string PointInTimeText(Moment moment)
        {
            return "~~AsAt~~ " + moment.NameWithTranslationPlaceholder;
        }

        #region Period type retriever

        public static Moment GetCurrentEndAsMetadataMoment(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime offsetFromDate)
        {
            return GetMomentAsMetadataMoment(definedPeriod, MomentPrefix.CurrentEnd, databaseMetadata, offsetFromDate);
        }

        public static Moment GetCurrentStartAsMetadataMoment(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime offsetFromDate)
        {
            return GetMomentAsMetadataMoment(definedPeriod, MomentPrefix.CurrentStart, databaseMetadata, offsetFromDate);
        }

        /// <summary>
        /// Returns null when no period type has the defined period's ID; SingleOrDefault throws if
        /// more than one does.
        /// </summary>
        public static PeriodType GetPeriodType(this IDefinedPeriod definedPeriod, DatabaseMetadata databaseMetadata)
        {
            return databaseMetadata.PeriodTypes.SingleOrDefault(t => t.ID == definedPeriod.PeriodTypeID);
        }

        public static Moment GetPreviousEndAsMetadataMoment(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime offsetFromDate)
        {
            return GetMomentAsMetadataMoment(definedPeriod, MomentPrefix.PreviousEnd, databaseMetadata, offsetFromDate);
        }

        public static Moment GetPreviousStartAsMetadataMoment(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime offsetFromDate)
        {
            return GetMomentAsMetadataMoment(
                definedPeriod,
                MomentPrefix.PreviousStart,
                databaseMetadata,
                offsetFromDate);
        }

        /// <summary>
        /// Unlike the current, previous and budget getters, this reads no properties by reflection:
        /// it derives the date through PriorPreviousEffectiveStart and wraps it, so an underivable
        /// date gives a null moment rather than an exception.
        /// </summary>
        public static Moment GetPriorPreviousStartAsMetadataMoment(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime offsetFromDate)
        {
            Database.Metadata.PeriodType periodType = definedPeriod.GetPeriodType(databaseMetadata);
            DateTime? momentDate = definedPeriod.PriorPreviousEffectiveStart(databaseMetadata, offsetFromDate);
            return GetDateAsMoment(periodType, momentDate);
        }

        public static Moment GetPriorPreviousEndAsMetadataMoment(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime offsetFromDate)
        {
            Database.Metadata.PeriodType periodType = definedPeriod.GetPeriodType(databaseMetadata);
            DateTime? momentDate = definedPeriod.PriorPreviousEffectiveEnd(databaseMetadata, offsetFromDate);
            return GetDateAsMoment(periodType, momentDate);
        }

        public static Moment GetBudgetEndAsMetadataMoment(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime offsetFromDate)
        {
            return GetMomentAsMetadataMoment(definedPeriod, MomentPrefix.BudgetEnd, databaseMetadata, offsetFromDate);
        }

        public static Moment GetBudgetStartAsMetadataMoment(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime offsetFromDate)
        {
            return GetMomentAsMetadataMoment(
                definedPeriod,
                MomentPrefix.BudgetStart,
                databaseMetadata,
                offsetFromDate);
        }

        /// <summary>
        /// A null date passes through as a null moment, which PriorPreviousPeriodText checks for.
        /// </summary>
        private static Moment GetDateAsMoment(Database.Metadata.PeriodType periodType, DateTime? date)
        {
            return date == null ? null : new Moment(periodType, date.Value);
        }

        #endregion

        #region Text generation

        /// <summary>
        /// Formats the current range followed by the previous range in parentheses, returning
        /// "Error" if any of the four moments is null.
        /// </summary>
        public static string PeriodText(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime offsetFromDate)
        {
            var periodStart = definedPeriod.GetCurrentStartAsMetadataMoment(databaseMetadata, offsetFromDate);
            var periodEnd = definedPeriod.GetCurrentEndAsMetadataMoment(databaseMetadata, offsetFromDate);
            var comparePeriodStart = definedPeriod.GetPreviousStartAsMetadataMoment(databaseMetadata, offsetFromDate);
            var comparePeriodEnd = definedPeriod.GetPreviousEndAsMetadataMoment(databaseMetadata, offsetFromDate);

            if (periodStart == null || periodEnd == null || comparePeriodStart == null || comparePeriodEnd == null)
            {
                return "Error";
            }

            // Both ranges collapse to single names only when each range starts and ends on the
            // same name; if just one range does, both are still shown as ranges, e.g. "Mar (Jan
            // ~~–~~ Mar)" never occurs.
            if (periodStart.Name == periodEnd.Name && comparePeriodStart.Name == comparePeriodEnd.Name)
            {
                return periodStart.NameWithTranslationPlaceholder + " (" + comparePeriodStart.NameWithTranslationPlaceholder + ")";
            }

            return periodStart.NameWithTranslationPlaceholder + " ~~–~~ " + periodEnd.NameWithTranslationPlaceholder
                                                              + " (" + comparePeriodStart.NameWithTranslationPlaceholder
                                                              + " ~~–~~ " + comparePeriodEnd.NameWithTranslationPlaceholder
                                                              + ")";
        }

        /// <summary>
        /// Names are compared by Name, while the output uses NameWithTranslationPlaceholder; in
        /// point-in-time mode periodStart is ignored entirely.
        /// </summary>
        public static string GeneratePeriodText(this Moment periodStart, Moment periodEnd, bool isPointInTime = false)
        {
            if (isPointInTime)
            {
                return PointInTimeText(periodEnd);
            }

            if (periodStart.Name == periodEnd.Name)
            {
                return periodStart.NameWithTranslationPlaceholder;
            }

            return periodStart.NameWithTranslationPlaceholder + " ~~–~~ " + periodEnd.NameWithTranslationPlaceholder;
        }

        public static string PreviousPeriodText(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime offsetFromDate,
            bool isPointInTime)
        {
            Moment periodStart = definedPeriod.GetPreviousStartAsMetadataMoment(
                databaseMetadata,
                offsetFromDate);
            Moment periodEnd = definedPeriod.GetPreviousEndAsMetadataMoment(
                databaseMetadata,
                offsetFromDate);

            return GeneratePeriodText(periodStart, periodEnd, isPointInTime);
        }

        /// <summary>
        /// Returns null when either prior-previous bound cannot be derived, for example when
        /// ApplyOffset steps outside a period type's stored moments.
        /// </summary>
        public static string PriorPreviousPeriodText(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime offsetFromDate,
            bool isPointInTime)
        {
            Moment periodStart = definedPeriod.GetPriorPreviousStartAsMetadataMoment(
                databaseMetadata,
                offsetFromDate);
            Moment periodEnd = definedPeriod.GetPriorPreviousEndAsMetadataMoment(
                databaseMetadata,
                offsetFromDate);

            if (periodStart == null || periodEnd == null)
            {
                return null;
            }

            return GeneratePeriodText(periodStart, periodEnd, isPointInTime);
        }

        #endregion

        #region DateTime derivers

        /// <summary>
        /// Takes Start from the current-start moment and, in CurrentEffectiveEnd, End from the
        /// current-end moment, so the effective range spans both boundary moments in full.
        /// </summary>
        public static DateTime? CurrentEffectiveStart(
            this IDefinedPeriod dp,
            DatabaseMetadata databaseMetadata,
            DateTime userNow)
        {
            return dp.GetCurrentStartAsMetadataMoment(databaseMetadata, userNow).Start;
        }

        public static DateTime? CurrentEffectiveEnd(this IDefinedPeriod dp, DatabaseMetadata databaseMetadata, DateTime userNow)
        {
            return dp.GetCurrentEndAsMetadataMoment(databaseMetadata, userNow).End;
        }

        /// <summary>
        /// Overload that reads the current time from the provider and delegates to the DateTime
        /// version.
        /// </summary>
        public static DateTime? CurrentEffectiveStart(
            this IDefinedPeriod dp,
            DatabaseMetadata databaseMetadata,
            ICurrentDateTimeProvider currentDateTimeProvider)
        {
            return dp.CurrentEffectiveStart(databaseMetadata, currentDateTimeProvider.DateTimeNow);
        }

        public static DateTime? CurrentEffectiveEnd(
            this IDefinedPeriod dp,
            DatabaseMetadata databaseMetadata,
            ICurrentDateTimeProvider currentDateTimeProvider)
        {
            return dp.CurrentEffectiveEnd(databaseMetadata, currentDateTimeProvider.DateTimeNow);
        }

        /// <summary>
        /// Lazily yields one moment per cursor value, from start while the cursor is not past end.
        /// With a monthly step, 1 Jan to 31 Mar yields Jan, Feb and Mar, because 1 Apr exceeds 31
        /// Mar. It yields nothing when start is after end, and the work runs only when the result
        /// is enumerated.
        /// </summary>
        private static IEnumerable<Moment> BuildMoments(
            PeriodType periodType,
            DateTime start,
            DateTime end,
            Func<DateTime, DateTime> incrementeDate)
        {
            var cursor = start;

            while (cursor <= end)
            {
                yield return new Moment(periodType, cursor);

                cursor = incrementeDate(cursor);
            }
        }

        public static IEnumerable<Moment> CurrentMoments(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime userNow)
        {
            // Both bounds come from the current-start and current-end moments, so a sequence
            // includes every moment between them.
            var start = definedPeriod.CurrentEffectiveStart(databaseMetadata, userNow);
            var end = definedPeriod.CurrentEffectiveEnd(databaseMetadata, userNow);

            return definedPeriod.GetMoments(databaseMetadata, start.Value, end.Value);
        }

        public static DateTime? PreviousEffectiveStart(
            this IDefinedPeriod dp,
            DatabaseMetadata databaseMetadata,
            DateTime userNow)
        {
            return dp.GetPreviousStartAsMetadataMoment(
                    databaseMetadata,
                    userNow).Start;
        }

        public static DateTime? PreviousEffectiveEnd(
            this IDefinedPeriod dp,
            DatabaseMetadata databaseMetadata,
            DateTime userNow)
        {
            return dp.GetPreviousEndAsMetadataMoment(
                    databaseMetadata,
                    userNow).End;
        }

        public static DateTime? PreviousEffectiveStart(
            this IDefinedPeriod dp,
            DatabaseMetadata databaseMetadata,
            ICurrentDateTimeProvider currentDateTimeProvider)
        {
            return dp.PreviousEffectiveStart(databaseMetadata, currentDateTimeProvider.DateTimeNow);
        }

        public static DateTime? PreviousEffectiveEnd(
            this IDefinedPeriod dp,
            DatabaseMetadata databaseMetadata,
            ICurrentDateTimeProvider currentDateTimeProvider)
        {
            return dp.PreviousEffectiveEnd(databaseMetadata, currentDateTimeProvider.DateTimeNow);
        }

        /// <summary>
        /// Counts the period steps from the previous start to the current start, then moves the
        /// previous start back by that count. Monthly example: previous start 1 Jan 2023, current
        /// start 1 Jan 2024, so GetOffset gives 12 and ApplyOffset returns 1 Jan 2022.
        /// </summary>
        public static DateTime? PriorPreviousEffectiveStart(
            this IDefinedPeriod dp,
            DatabaseMetadata databaseMetadata,
            DateTime userNow)
        {
            var periodType = dp.GetPeriodType(databaseMetadata);
            var previousEffectiveStart = dp.PreviousEffectiveStart(databaseMetadata, userNow);
            var currentEffectiveStart = dp.CurrentEffectiveStart(databaseMetadata, userNow);

            if (previousEffectiveStart == null || currentEffectiveStart == null)
            {
                return null;
            }

            // The step count is measured between the two starts, so the prior-previous period sits
            // as far before the previous period as the previous sits before the current.
            var offset = GetOffset(periodType.ID, databaseMetadata, previousEffectiveStart.Value, currentEffectiveStart.Value);

            return ApplyOffset(databaseMetadata, previousEffectiveStart, periodType.ID, offset * -1);
        }

        /// <summary>
        /// Uses the same start-to-start offset, but applies it to the previous end with isEnd so
        /// the result snaps to the end of a period. Monthly example: previous end 31 Dec 2023 and
        /// offset 12 give 1 Dec 2022, then 31 Dec 2022.
        /// </summary>
        public static DateTime? PriorPreviousEffectiveEnd(
            this IDefinedPeriod dp,
            DatabaseMetadata databaseMetadata,
            DateTime userNow)
        {
            var periodType = dp.GetPeriodType(databaseMetadata);
            var previousEffectiveStart = dp.PreviousEffectiveStart(databaseMetadata, userNow);
            var currentEffectiveStart = dp.CurrentEffectiveStart(databaseMetadata, userNow);

            if (previousEffectiveStart == null || currentEffectiveStart == null)
            {
                return null;
            }

            var offset = GetOffset(periodType.ID, databaseMetadata, previousEffectiveStart.Value, currentEffectiveStart.Value);

            return ApplyOffset(databaseMetadata, dp.PreviousEffectiveEnd(databaseMetadata, userNow), periodType.ID, offset * -1, true);
        }

        public static DateTime? BudgetEffectiveStart(
            this IDefinedPeriod dp,
            DatabaseMetadata databaseMetadata,
            DateTime userNow)
        {
            return dp.GetBudgetStartAsMetadataMoment(
                    databaseMetadata,
                    userNow).Start;
        }

        public static DateTime? BudgetEffectiveEnd(
            this IDefinedPeriod dp,
            DatabaseMetadata databaseMetadata,
            DateTime userNow)
        {
            return dp.GetBudgetEndAsMetadataMoment(
                    databaseMetadata,
                    userNow).End;
        }

        /// <summary>
        /// Returns an empty sequence instead of enumerating when either previous bound is null.
        /// </summary>
        public static IEnumerable<Moment> PreviousMoments(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime userNow)
        {
            var start = definedPeriod.PreviousEffectiveStart(databaseMetadata, userNow);
            var end = definedPeriod.PreviousEffectiveEnd(databaseMetadata, userNow);

            if (start == null || end == null)
            {
                return Enumerable.Empty<Moment>();
            }

            return definedPeriod.GetMoments(databaseMetadata, start.Value, end.Value);
        }

        /// <summary>
        /// Empty when ApplyOffset could not place either prior-previous bound.
        /// </summary>
        public static IEnumerable<Moment> PriorPreviousMoments(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime userNow)
        {
            var start = definedPeriod.PriorPreviousEffectiveStart(databaseMetadata, userNow);
            var end = definedPeriod.PriorPreviousEffectiveEnd(databaseMetadata, userNow);

            if (start == null || end == null)
            {
                return Enumerable.Empty<Moment>();
            }

            return definedPeriod.GetMoments(databaseMetadata, start.Value, end.Value);
        }

        public static IEnumerable<Moment> BudgetMoments(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime userNow)
        {
            var start = definedPeriod.BudgetEffectiveStart(databaseMetadata, userNow);
            var end = definedPeriod.BudgetEffectiveEnd(databaseMetadata, userNow);

            if (start == null || end == null)
            {
                return Enumerable.Empty<Moment>();
            }

            return definedPeriod.GetMoments(databaseMetadata, start.Value, end.Value);
        }

        #endregion

        /// <summary>
        /// For Year, Month and Day period types, moments are synthesised by stepping from start;
        /// any other period type filters its stored moments instead. IsReversed flips the final
        /// order.
        /// </summary>
        public static IEnumerable<Moment> GetMoments(
            this IDefinedPeriod definedPeriod,
            DatabaseMetadata databaseMetadata,
            DateTime start,
            DateTime end)
        {
            var periodType = definedPeriod.GetPeriodType(databaseMetadata);
            IEnumerable<Moment> moments = Enumerable.Empty<Moment>();

            // The period type ID is cast to DefaultPeriodType, so the built-in steps apply only
            // when the ID equals one of those enum values.
            switch ((DefaultPeriodType)definedPeriod.PeriodTypeID)
            {
                case DefaultPeriodType.Year:
                    moments = BuildMoments(periodType, start, end, cursor => cursor.AddYears(1));
                    break;
                case DefaultPeriodType.Month:
                    moments = BuildMoments(periodType, start, end, cursor => cursor.AddMonths(1));
                    break;
                case DefaultPeriodType.Day:
                    moments = BuildMoments(periodType, start, end, cursor => cursor.AddDays(1));
                    break;
                default:
                    // Filters on Start alone, so a stored moment that starts on or before end but
                    // finishes after it is still included.
                    moments = periodType.Moments.Where(moment => moment.Start >= start && moment.Start <= end);
                    break;
            }

            // Reverse on the lazy sequence buffers every moment before yielding the first one.
            return definedPeriod.IsReversed ? moments.Reverse() : moments;
        }

        #region Generic actual and offset value retrievers

        /// <summary>
        /// Reads the "&lt;prefix&gt;Actual" property; the concrete type must expose that property
        /// under that exact name, holding a DateTime or null.
        /// </summary>
        private static DateTime? GetMomentActual(this IDefinedPeriod definedPeriod, MomentPrefix momentPrefix)
        {
            return (DateTime?)definedPeriod.GetType()
                                 .GetProperty(momentPrefix + MomentProperty.Actual.ToString()).GetValue(definedPeriod);
        }

        /// <summary>
        /// An offset bound builds a Moment relative to offsetFromDate from the offset (null becomes
        /// 0), the parsed offset type and the period type's ID. Any other bound uses the stored
        /// actual date. A missing period type throws before either path runs.
        /// </summary>
        private static Moment GetMomentAsMetadataMoment(
            this IDefinedPeriod definedPeriod,
            MomentPrefix momentPrefix,
            DatabaseMetadata databaseMetadata,
            DateTime offsetFromDate)
        {
            var momentIsOffset = definedPeriod.GetMomentIsOffset(momentPrefix);
            var periodType = definedPeriod.GetPeriodType(databaseMetadata);

            if (periodType == null)
            {
                throw new Exception("Period type does not exist in database.");
            }

            if (momentIsOffset)
            {
                var momentOffset = definedPeriod.GetMomentOffset(momentPrefix);
                var momentOffsetValue = momentOffset ?? 0;
                var offsetType = definedPeriod.GetMomentOffsetType(momentPrefix);
                OffsetType parsedOffsetType = OffsetType.Standard;
                // An unparsable or null offset type falls back to Standard rather than failing.
                if (!Enum.TryParse(offsetType, out parsedOffsetType))
                {
                    parsedOffsetType = OffsetType.Standard;
                }

                // The period type's own ID is passed as the offset period type, so the offset is
                // counted in units of the defined period's type.
                return new Moment(periodType, parsedOffsetType, momentOffsetValue, periodType.ID, offsetFromDate);
            }

            var actual = definedPeriod.GetMomentActual(momentPrefix);

            // A null actual date becomes default(DateTime), 1 Jan 0001, rather than a null moment,
            // so callers reading Start or End still get a value.
            return new Moment(periodType, actual ?? default(DateTime));
        }

        /// <summary>
        /// The cast unboxes to a plain bool, so the "&lt;prefix&gt;IsOffset" property must hold a
        /// non-null bool value.
        /// </summary>
        private static bool GetMomentIsOffset(this IDefinedPeriod definedPeriod, MomentPrefix momentPrefix)
        {
            return (bool)definedPeriod.GetType()
                               .GetProperty(momentPrefix + MomentProperty.IsOffset.ToString())
                               .GetValue(definedPeriod);
        }

        /// <summary>
        /// Null offset values are returned as they are; GetMomentAsMetadataMoment maps them to 0.
        /// </summary>
        private static int? GetMomentOffset(this IDefinedPeriod definedPeriod, MomentPrefix momentPrefix)
        {
            return (int?)definedPeriod.GetType().GetProperty(momentPrefix + MomentProperty.Offset.ToString())
                              .GetValue(definedPeriod);
        }

        private static int? GetMomentOffsetPeriodTypeID(this IDefinedPeriod definedPeriod, MomentPrefix momentPrefix)
        {
            return (int?)definedPeriod.GetType()
                             .GetProperty(momentPrefix + MomentProperty.OffsetPeriodTypeID.ToString())
                             .GetValue(definedPeriod);
        }

        /// <summary>
        /// The string is parsed into OffsetType by the caller, which falls back to Standard.
        /// </summary>
        private static string GetMomentOffsetType(this IDefinedPeriod definedPeriod, MomentPrefix momentPrefix)
        {
            return (string)definedPeriod.GetType()
                               .GetProperty(momentPrefix + MomentProperty.OffsetType.ToString())
                               .GetValue(definedPeriod);
        }

        /// <summary>
        /// The Year and Month branches snap dt to the first day of its year or month before
        /// shifting, so the day within it is lost; isEnd then moves to the last day of the shifted
        /// period. These branches read dt.Value directly, so dt must not be null there.
        /// </summary>
        private static DateTime? ApplyOffset(
            DatabaseMetadata databaseMetadata,
            DateTime? dt,
            int offsetType,
            int offset,
            bool isEnd = false)
        {
            DateTime returnDate;
            switch (offsetType)
            {
                case (int)DefaultPeriodType.Year:
                    returnDate = new DateTime(dt.Value.Year, 1, 1).AddYears(offset);
                    if (isEnd)
                    {
                        // Example: a yearly shift lands on 1 Jan 2022, and the end becomes 1 Jan
                        // 2023 minus a day, 31 Dec 2022.
                        returnDate = returnDate.AddYears(1).AddDays(-1);
                    }
                    return returnDate;

                case (int)DefaultPeriodType.Month:
                    returnDate = new DateTime(dt.Value.Year, dt.Value.Month, 1).AddMonths(offset);
                    if (isEnd)
                    {
                        returnDate = returnDate.AddMonths(1).AddDays(-1);
                    }
                    return returnDate;

                // Day shares the default branch: rather than adding days, it looks up the period
                // type with this ID and steps along its stored moments, so it needs that period
                // type to have stored moments.
                case (int)DefaultPeriodType.Day:
                default:
                    PeriodType offsetPeriodType = databaseMetadata?.PeriodTypes.SingleOrDefault(pt => pt.ID == offsetType);
                    var periodMoments = offsetPeriodType?.Moments;

                    if (periodMoments == null || !periodMoments.Any())
                    {
                        return null;
                    }

                    // Finds the stored moment whose Start and End enclose dt, then moves offset
                    // positions along the list; e.g. a date in the moment at index 5 with offset
                    // -3 lands on index 2.
                    var indexOfDateInPeriodTypeMoments = periodMoments.FindIndex(p => p.Start <= dt && dt <= p.End) + offset;

                    // A shift before the first or past the last stored moment yields null, which
                    // propagates up to a null moment or an empty sequence.
                    if (indexOfDateInPeriodTypeMoments < 0 || indexOfDateInPeriodTypeMoments >= periodMoments.Count)
                    {
                        return null;
                    }

                    // isEnd selects the target moment's End rather than its Start, matching the
                    // end-snapping of the Year and Month branches.
                    return isEnd ? periodMoments[indexOfDateInPeriodTypeMoments].End : periodMoments[indexOfDateInPeriodTypeMoments].Start;
            }
        }

        /// <summary>
        /// For Year, Month and Day, counts the steps needed for start to reach or pass end, so a
        /// partial step rounds up: monthly from 1 Jan to 15 Mar steps to 1 Feb, 1 Mar and 1 Apr,
        /// giving 3. Equal dates give 0. Other period types count the stored moments lying wholly
        /// within start and end; Single throws unless exactly one period type has the ID.
        /// </summary>
        private static int GetOffset(int periodTypeID, DatabaseMetadata databaseMetadata, DateTime start, DateTime end)
        {
            Func<Func<DateTime, DateTime>, int> calculateOffset = (incrementCursor) =>
            {
                int returnValue = 0;

                // The closure advances the captured start parameter itself; that change stays
                // local to this call.
                while (start < end)
                {
                    start = incrementCursor(start);
                    returnValue++;
                }

                return returnValue;
            };

            switch (periodTypeID)
            {
                case (int)DefaultPeriodType.Year:
                    return calculateOffset(dt => dt.AddYears(1));

                case (int)DefaultPeriodType.Month:
                    return calculateOffset(dt => dt.AddMonths(1));

                case (int)DefaultPeriodType.Day:
                    return calculateOffset(dt => dt.AddDays(1));

                default:
                    return
                        databaseMetadata.PeriodTypes.Single(pt => pt.ID == periodTypeID)
                            .Moments
                            .Count(p => p.Start >= start && p.End <= end);
            }
        }
        #endregion
    }
}
