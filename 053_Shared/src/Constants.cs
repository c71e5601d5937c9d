namespace Shared
{
    /// <summary>
    /// Values the parts share. Periods are numbered from MinTransactionDate, so it must not change.
    /// </summary>
    public static partial class Constants
    {
        public static readonly System.DateTime MinTransactionDate = new System.DateTime(1900, 1, 1);
        public static readonly System.DateTime MaxTransactionDate = new System.DateTime(9999, 12, 31);

        /// <summary>
        /// Lower-case text that reads as true or false, as quoted SQL literals for an IN list.
        /// </summary>
        public const string ListOfTrueValues = "'true', 'yes', 'y', '1'";
        public const string ListOfFalseValues = "'false', 'no', 'n', '0'";

        /// <summary>
        /// Longer paragraph values are truncated for display.
        /// </summary>
        public const int MaxParagraphDisplayLength = 1000;

        /// <summary>
        /// The LogType values of database build log entries.
        /// </summary>
        public static class BuildLogTypes
        {
            public const string BUILD = "BUILD";
            public const string INFO = "INFO";
            public const string WARNING = "WARNING";
            public const string ERROR = "ERROR";
        }
    }
}
