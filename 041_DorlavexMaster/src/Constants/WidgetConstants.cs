/*
 * Widget type names, kept in a nested WidgetType class, so references read
 * WidgetConstants.WidgetType.LIST.
 */
namespace Dorlavex.Master.Constants
{
    public static class WidgetConstants
    {
        public static class WidgetType
        {
            public const string LIST = "List";
            public const string QUERY = "Query";
            public const string TEXT = "Text";
            public const string URL = "Url";
        }
    }
}
