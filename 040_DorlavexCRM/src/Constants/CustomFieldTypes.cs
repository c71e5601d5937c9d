namespace Dorlavex.CRM.Constants
{
    /// <summary>
    /// The values of [CustomColumn].[Type]; each decides the SQL type of the field's column.
    /// </summary>
    public static class CustomFieldTypes
    {
        public const string DATE = "Date";
        public const string DATE_TIME = "DateTime";
        public const string INTEGER = "Integer";
        public const string LIST = "List";
        public const string NUMBER = "Number";
        public const string SQL_LOOKUP = "SqlLookup";
        public const string TEXT = "Text";
        public const string TEXT_AREA = "TextArea";
    }
}
