namespace Dorlavex.Constants
{

    /// <summary>
    /// Provides standard values for period types
    /// </summary>
    public static class PeriodTypeConstants
    {
        /// <summary>
        /// Values are stored and compared as plain strings, so renaming one breaks matching against
        /// data already saved; note the plural "Quarters" beside singular "Day", "Month" and
        /// "Year".
        /// </summary>
        public const string Day = "Day";
        public const string Month = "Month";
        public const string Quarters = "Quarters";
        public const string Year = "Year";
    }
}
