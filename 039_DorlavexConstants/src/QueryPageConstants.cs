/*
 * Groups query page string values into nested classes: matrix caption choices, activity filter
 * values and the name of the default query view setting.
 */
namespace Dorlavex.Constants
{
    public static class QueryPageConstants
    {
        public static class MatrixCaptionOptions
        {
            public const string CODE = "Code";
            public const string CODE_AND_FIRST_PROPERTY = "CodeAndFirstProperty";
            public const string FIRST_PROPERTY = "FirstProperty";
        }

        public static class ActivityFilter
        {
            /// <summary>
            /// The values differ from the constant names: ACTIVITY is "SalesOnly", ALL is
            /// "Opportunities" and NO_ACTIVITY is "NoSales".
            /// </summary>
            public const string ACTIVITY = "SalesOnly";
            public const string ALL = "Opportunities";
            public const string NO_ACTIVITY = "NoSales";
        }

        public static class DefaultQueryView
        {
            public const string DatabaseSettingName = "UserDefaultView";
        }
    }
}
