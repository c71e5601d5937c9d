namespace Dorlavex.Constants
{
    /// <summary>
    /// Constants used by the query engine.
    /// </summary>
    public static class QueryEngineConstants
    {
        /// <summary>
        /// The two-character marker is matched literally, so any text that itself contains "~~"
        /// would collide with it.
        /// </summary>
        public const string TranslationPlaceholder = "~~";
        /// <summary>
        /// This is an upper bound on numeric precision, expressed as a count of digits.
        /// </summary>
        public const int MaximumNumericPrecision = 6;

        /// <summary>
        /// The header is in upper case and is compared as an exact string, so a dimension value of
        /// "TOTAL" would look the same as the total column.
        /// </summary>
        public static class ColumnHeaders
        {
            public const string Total = "TOTAL";
        }

        /// <summary>
        /// These are .NET custom numeric format strings; for example 1234.5 renders as "1,235",
        /// "1,234.50" and, with the percent format, "123450.00%".
        /// </summary>
        public static class DefaultFormats
        {
            public const string CountMeasure = "#,##0";
            public const string StandardMeasure = "#,##0.00";
            /// <summary>
            /// The "%" specifier multiplies by 100, so values must be supplied as fractions, e.g.
            /// 0.125 renders as "12.50%".
            /// </summary>
            public const string PercentMeasure = "0.00%";
        }

        /// <summary>
        /// Mode of data cube. The Query Engine will produce different recordsets / result sets / cube structure depending on the mode.
        /// </summary>
        public static class Modes
        {
            /// <summary>
            /// These cube modes are separate from the "Mode_" permission keys in ProfileSettings
            /// and use different strings.
            /// </summary>
            public const string Quanta = "Quanta";
            public const string Transaction = "Transaction";
            public const string Total = "Total";
        }

        /// <summary>
        /// Specially recognised / preserved dimension entities.
        /// </summary>
        public static class SpecialEntities
        {
            /// <summary>
            /// ### - the unclassified entity
            /// </summary>
            public const string UnclassifiedEntity = "###";
        }


        /// <summary>
        /// Specially recognised / preserved dimension properties.
        /// </summary>
        public static class SpecialProperties
        {
            /// <summary>
            /// Represents the code property of what ever dimension is being used.
            /// </summary>
            public const string Code = "Code";
            /// <summary>
            /// Represents the date property in the period dimension.
            /// </summary>
            public const string Date = "Date";
        }

    }
}
