/*
 * Type labels for database history entries, held in a nested Types class.
 */
namespace Dorlavex.Master.Constants
{
    internal static class DatabaseHistoryConstants
    {
        public static class Types
        {
            public const string DIMENSION = "Dimension";
            public const string DIMENSION_PROPERTY = "DimensionProperty";
            public const string MEASURE = "Measure";
            public const string STREAM = "Stream";
            /// <summary>
            /// TRANSACTION_PROPERTY's value is Property, not text derived from its constant name,
            /// unlike the DimensionProperty entry.
            /// </summary>
            public const string TRANSACTION_PROPERTY = "Property";
        }
    }
}
