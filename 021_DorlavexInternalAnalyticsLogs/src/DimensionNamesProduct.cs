/*
 * Represents one row as a DIMENSION_NAME_PRODUCT log with source "Excel". Its structure carries
 * fields named DivisionCode and DivisionName, the same names DimensionNamesDivision uses, but as a
 * separate type. Payload text comes from MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class DimensionNamesProduct : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        public DimensionNamesProduct(DimensionNamesProductStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Both values are stored as given. When an argument is omitted, its field stays null.
        /// </summary>
        public DimensionNamesProduct(string divisionCode = null, string divisionName = null)
        {
            LogStructure = new DimensionNamesProductStructure
            {
                DivisionCode = divisionCode,
                DivisionName = divisionName
            };
        }


        public static TypeEnum LogType = TypeEnum.DIMENSION_NAME_PRODUCT;
        public static string Source = "Excel";
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }


        public class DimensionNamesProductStructure : ILogStructure
        {
            public string DivisionCode { get; set; }
            public string DivisionName { get; set; }
        }
    }
}
