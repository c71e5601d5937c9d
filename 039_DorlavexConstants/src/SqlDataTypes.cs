/*
 * Holds lowercase SQL type names as plain strings, with no length or precision.
 */
namespace Dorlavex.Constants
{
    public static class SqlDataTypes
    {
        public const string NUMERIC = "numeric";
        public const string VARCHAR = "varchar";
        public const string NVARCHAR = "nvarchar";
    }
}
