/*
 * Shared constants for query processing: level limits, string keys and labels for measures, chart
 * summaries and variance output, numeric format strings and period kinds. The level limits derive
 * from one another. MaxFinanceLevels equals MaxSupportedLevels (6), and the "additional" limits
 * subtract the base levels from the maximums. Constants can refer to ones declared further down
 * because the compiler resolves them at build time.
 */
using System.Collections.Generic;
using Dorlavex.QueryModels;
using Shared.Helpers;

namespace Dorlavex.Query
{
    public static class Constants
    {
        public const int BaseFinanceLevels = 2;
        public const int BaseNestingKindLevels = 1;
        public const string CODE_PROPERTY_NAME = "Code";
        public const string Finance = "Finance";
        public const string LinkField = "LinkField";
        /// <summary>
        /// Works out as 6 - 2 = 4 extra finance levels beyond the two base ones.
        /// </summary>
        public const int MaxAdditionalFinanceLevels = MaxFinanceLevels - BaseFinanceLevels;
        /// <summary>
        /// Works out as 3 - 1 = 2 extra nesting levels beyond the one base level.
        /// </summary>
        public const int MaxAdditionalNestingKindLevels = MaxNestingKindLevels - BaseNestingKindLevels;
        public const int MaxFinanceLevels = MaxSupportedLevels;
        public const int MaxNestingKindLevels = 3;
        public const int MaxSupportedLevels = 6;
        public const int TopLevel = 1;
        public const string UNICODE_DELTA = "Δ";

        /// <summary>
        /// Builds a new list on every read, so a caller can change it without affecting other
        /// callers.
        /// </summary>
        public static List<string> AllPossibleLevelNumbersAsStrings
        {
            get
            {
                var allPossibleLevelNumbersAsStrings = new List<string>();
                // The loop stops before MaxSupportedLevels, so it yields "1" through "5". That is
                // five entries, and "6" is not included.
                for (var i = 1; i < MaxSupportedLevels; i++)
                {
                    allPossibleLevelNumbersAsStrings.Add(i.ToString());
                }

                return allPossibleLevelNumbersAsStrings;
            }
        }

        public static class DbDataTypeCategories
        {
            /// <summary>
            /// These fields reuse the Shared.Helpers array instances rather than copies, so a
            /// change to an element shows through both names.
            /// </summary>
            public static readonly string[] DATE_TYPES = Shared.Helpers.DbDataTypeCategories.DATE_TYPES;
            public static readonly string[] NUMBER_TYPES = Shared.Helpers.DbDataTypeCategories.NUMBER_TYPES;
        }

        public class Measures
        {
            public const string COUNT = "Count";
            public const string VALUE = "Value";
        }

        public static class Character
        {
            public const string CARET = "^";
            public const string CLOSE_BRACES = "}";
            public const string OPEN_BRACES = "{";
        }

        public static class ChartOptionKeys
        {
            public const string SUMMARY = "Summary";
        }

        public static class ChartSummaryTypes
        {
            public const string CURRENT = "Current";
            public const string PERCENTAGE_VARIANCE = "% Variance";
            public const string PREVIOUS = "Previous";
            public const string STREAM = "Stream";
            public const string VARIANCE = "Variance";
            public const string VARIANCE_STREAM = "VarianceStream";
        }

        public static class DatabaseTypes
        {
            public const string DEFAULT = "Default";
            public const string FINANCE = "Finance";
        }

        /// <summary>
        /// The named periods have negative values and Custom is 0.
        /// </summary>
        public enum PeriodType
        {
            Year = -3,
            Month = -2,
            Day = -1,
            Custom = 0
        }

        public static class Variance
        {
            public const string CURRENT = "Current";
            public const string CURRENT_TITLE = "~~Current~~";
            public const string PERCENTAGE_VARIANCE = "% Variance";
            public const string PERCENTAGE_VARIANCE_TITLE = "% ~~Variance~~";
            public const string PREVIOUS = "Previous";
            public const string PREVIOUS_TITLE = "~~Previous~~";
            /// <summary>
            /// This is a .NET custom numeric format: a thousands separator and two decimals, so
            /// 1234.5 becomes "1,234.50". The percent form multiplies by 100, so 0.1234 becomes
            /// "12.34%".
            /// </summary>
            public const string VALUE_ONLY_FORMAT_STRING = "#,##0.00";
            public const string PERCENTAGE_FORMAT_STRING = "#,##0.00%";
            public const string VARIANCE = "Variance";
            public const string VARIANCE_TITLE = "~~Variance~~";
        }
    }
}
