/*
 * Represents one division name row as a DIMENSION_NAME_DIVISION log with source "Excel". Either
 * constructor sets LogStructure once. GetLogType, GetSource and PayloadToString then read that
 * state, with the payload text produced by MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class DimensionNamesDivision : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        public DimensionNamesDivision(DimensionNamesDivisionStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Parameters go in the order code, name, team, so positional calls must follow that order.
        /// Any value left out stays null.
        /// </summary>
        public DimensionNamesDivision(string divisionCode = null, string divisionName = null,
            string teamDivision = null)
        {
            LogStructure = new DimensionNamesDivisionStructure
            {
                DivisionCode = divisionCode,
                DivisionName = divisionName,
                TeamDivision = teamDivision
            };
        }


        public static TypeEnum LogType = TypeEnum.DIMENSION_NAME_DIVISION;
        public static string Source = "Excel";
        /// <summary>
        /// The property is typed as the interface, so reading DivisionCode or the other fields
        /// needs a cast back to DimensionNamesDivisionStructure.
        /// </summary>
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }


        public class DimensionNamesDivisionStructure : ILogStructure
        {
            public string DivisionCode { get; set; }
            public string DivisionName { get; set; }
            public string TeamDivision { get; set; }
        }
    }
}
