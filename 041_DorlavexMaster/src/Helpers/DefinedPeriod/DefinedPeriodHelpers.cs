/*
 * Factory methods that create reversed, month-typed DefinedPeriod models for a database, each with
 * a localised name and four moments: current start, current end, previous start and previous end.
 * Each moment is stored as a group of properties whose names join a MomentPrefix to a
 * MomentProperty. SetMomentProperty writes these by reflection and checks for null and type
 * mismatches before assigning. Every factory sets all four moments as offsets and returns the
 * model without persisting it.
 */
using static Dorlavex.Database.Constants;
using Dorlavex.Master.Helpers.DefinedPeriod;
using System;

namespace Dorlavex.Master.Helpers.DefinedPeriod
{
    public static class DefinedPeriodHelpers
    {
        /// <summary>
        /// PeriodTypeID given to every period created here; SetMomentOffset also copies it into
        /// each moment's OffsetPeriodTypeID.
        /// </summary>
        private const int MONTH = -2;

        /// <summary>
        /// The enum member names are concatenated with MomentProperty names to form property names,
        /// so renaming a member breaks the reflection lookup.
        /// </summary>
        public enum MomentPrefix
        {
            CurrentStart,
            CurrentEnd,
            PreviousStart,
            PreviousEnd
        }

        public enum MomentProperty
        {
            IsOffset,
            Actual,
            Offset,
            OffsetType,
            OffsetPeriodTypeID
        }

        private static void SetMomentMostRecent(Models.DefinedPeriod definedPeriod, MomentPrefix moment, int value)
        {
            SetMomentOffset(definedPeriod, moment, OffsetType.MostRecent, value, definedPeriod.PeriodTypeID);
        }

        /// <summary>
        /// Marks a moment as an offset. It stamps Actual with the current UTC time, stores the
        /// offset value and period type, and writes the offset type as its enum name string rather
        /// than as the enum value.
        /// </summary>
        private static void SetMomentOffset(
            Models.DefinedPeriod definedPeriod, MomentPrefix moment, OffsetType offsetType, int value, int periodTypeID)
        {
            SetMomentProperty(definedPeriod, moment, MomentProperty.Actual, DateTime.UtcNow);
            SetMomentProperty(definedPeriod, moment, MomentProperty.IsOffset, true);
            SetMomentProperty(definedPeriod, moment, MomentProperty.Offset, value);
            SetMomentProperty(definedPeriod, moment, MomentProperty.OffsetPeriodTypeID, periodTypeID);
            SetMomentProperty(definedPeriod, moment, MomentProperty.OffsetType, offsetType.ToString());
        }

        /// <summary>
        /// Sets the property named by joining the prefix and the property, for example CurrentStart
        /// plus Offset gives CurrentStartOffset. Null is rejected for non-nullable value-type
        /// properties. A value whose runtime type cannot be assigned to the property type throws
        /// ArgumentException before SetValue runs.
        /// </summary>
        private static void SetMomentProperty(Models.DefinedPeriod definedPeriod, MomentPrefix moment, MomentProperty momentProperty, object value)
        {
            var pi = definedPeriod.GetType().GetProperty(moment.ToString() + momentProperty.ToString());
            var piType = pi.PropertyType;
            if (value == null && piType.IsValueType && Nullable.GetUnderlyingType(piType) == null)
            {
                throw new ArgumentNullException("value", pi.Name + " can not be assigned a value of null.");
            }
            if (value != null && !piType.IsAssignableFrom(value.GetType()))
            {
                throw new ArgumentException(pi.Name + " can not be assigned value of type " + value.GetType().Name + ".");
            }
            pi.SetValue(definedPeriod, value);
        }

        private static void SetMomentSecondMostRecent(Models.DefinedPeriod definedPeriod, MomentPrefix moment, int value)
        {
            SetMomentOffset(definedPeriod, moment, OffsetType.SecondMostRecent, value, definedPeriod.PeriodTypeID);
        }

        private static void SetMomentStandardOffset(Models.DefinedPeriod definedPeriod, MomentPrefix moment, int value)
        {
            SetMomentOffset(definedPeriod, moment, OffsetType.Standard, value, definedPeriod.PeriodTypeID);
        }

        /// <summary>
        /// Shared starting point for every factory: it sets the name, database, month period type
        /// and IsReversed, and leaves the moments for the caller to fill in.
        /// </summary>
        private static Models.DefinedPeriod NewReversedMonthDefinedPeriod(string name, int databaseID)
        {
            return new Models.DefinedPeriod
            {
                Name = name,
                DatabaseID = databaseID,
                PeriodTypeID = MONTH,
                IsReversed = true
            };
        }

        /// <summary>
        /// The current window runs from offset -3 to -1, which is three units. The previous window
        /// runs from -6 to -4, the three units immediately before it.
        /// </summary>
        public static Models.DefinedPeriod CreateLast3Months(int databaseID)
        {
            var newDefinedPeriod = NewReversedMonthDefinedPeriod(MultiLingual.LanguageResources.Language.Last3Months, databaseID);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.CurrentStart, -3);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.CurrentEnd, -1);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.PreviousStart, -6);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.PreviousEnd, -4);
            return newDefinedPeriod;
        }

        /// <summary>
        /// Both current moments use offset 0 and both previous moments use -1, so each window is a
        /// single unit and the two windows are adjacent.
        /// </summary>
        public static Models.DefinedPeriod CreateCurrentMonth(int databaseID)
        {
            var newDefinedPeriod = NewReversedMonthDefinedPeriod(MultiLingual.LanguageResources.Language.CurrentMonth, databaseID);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.CurrentStart, 0);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.CurrentEnd, 0);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.PreviousStart, -1);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.PreviousEnd, -1);
            return newDefinedPeriod;
        }

        public static Models.DefinedPeriod CreatePreviousMonth(int databaseID)
        {
            var newDefinedPeriod = NewReversedMonthDefinedPeriod(MultiLingual.LanguageResources.Language.PreviousMonth, databaseID);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.CurrentStart, -1);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.CurrentEnd, -1);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.PreviousStart, -2);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.PreviousEnd, -2);
            return newDefinedPeriod;
        }

        /// <summary>
        /// The current window runs from -11 to 0, which is 12 units including offset 0. The
        /// previous window runs from -23 to -12, the 12 units immediately before it.
        /// </summary>
        public static Models.DefinedPeriod CreateRolling12Months(int databaseID)
        {
            var newDefinedPeriod = NewReversedMonthDefinedPeriod(MultiLingual.LanguageResources.Language.Rolling12Months, databaseID);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.CurrentStart, -11);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.CurrentEnd, 0);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.PreviousStart, -23);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.PreviousEnd, -12);
            return newDefinedPeriod;
        }

        /// <summary>
        /// The only factory that mixes offset types: the start moments use MostRecent and
        /// SecondMostRecent with value 1, while the end moments use Standard offsets 0 and -12.
        /// </summary>
        public static Models.DefinedPeriod CreateYearToDate(int databaseID)
        {
            var newDefinedPeriod = NewReversedMonthDefinedPeriod(MultiLingual.LanguageResources.Language.YearToDate, databaseID);
            SetMomentMostRecent(newDefinedPeriod, MomentPrefix.CurrentStart, 1);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.CurrentEnd, 0);
            SetMomentSecondMostRecent(newDefinedPeriod, MomentPrefix.PreviousStart, 1);
            SetMomentStandardOffset(newDefinedPeriod, MomentPrefix.PreviousEnd, -12);
            return newDefinedPeriod;
        }
    }
}
