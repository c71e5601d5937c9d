namespace Dorlavex.QueryModels
{
    /// <summary>
    /// QueryXml helper methods used by all projects that read or write QueryXml.
    /// </summary>
    public static class QueryXmlHelpers
    {
        /// <summary>
        /// Gets the name of the period type (year/month/day/custom) from the numeric ID.
        /// </summary>
        public static string GetPeriodTypeName(int periodTypeId)
        {
            // Only -3, -2 and -1 are built-in period types; any other ID, including 0 and positive
            // IDs, is treated as custom.
            switch (periodTypeId)
            {
                case -3:
                    return "Year";
                case -2:
                    return "Month";
                case -1:
                    return "Day";
                default:
                    return "Custom";
            }
        }
    }
}
