namespace Dorlavex.Controllers.API.Databases
{
    /// <summary>
    /// Account mapping tables hold account properties in columns whose names carry the "~~"
    /// prefix (for example "~~Region"), which tells them apart from dimension columns.
    /// </summary>
    public static class AccountMappingPrefixHelper
    {
        public const string PREFIX = "~~";

        public static string PrefixedColumnName(string columnName)
        {
            return PREFIX + columnName;
        }

        /// <summary>
        /// Names without the prefix are returned as they are.
        /// </summary>
        public static string RemoveColumnPrefix(string columnName)
        {
            return columnName.StartsWith(PREFIX) ? columnName.Substring(PREFIX.Length) : columnName;
        }
    }
}
