/*
 * Represents one partner name row as a DIMENSION_NAME_PARTNER log with source "Excel". A
 * constructor fills or adopts a DimensionNamesPartnerStructure, and the interface methods read it
 * back: the type and source come from static fields, and the payload text comes from
 * MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class DimensionNamesPartner : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        public DimensionNamesPartner(DimensionNamesPartnerStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Code, name and channel are copied straight into the new structure. If all three are
        /// omitted, the entry carries three nulls.
        /// </summary>
        public DimensionNamesPartner(string partnerCode = null, string partnerName = null, string partnerChannel = null)
        {
            LogStructure = new DimensionNamesPartnerStructure
            {
                PartnerCode = partnerCode,
                PartnerName = partnerName,
                PartnerChannel = partnerChannel
            };
        }


        /// <summary>
        /// This field is static and shared by every instance. GetLogType returns whatever it holds
        /// at the moment of the call, and the same goes for Source and GetSource.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.DIMENSION_NAME_PARTNER;
        public static string Source = "Excel";
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }


        public class DimensionNamesPartnerStructure : ILogStructure
        {
            public string PartnerCode { get; set; }
            public string PartnerName { get; set; }
            public string PartnerChannel { get; set; }
        }
    }
}
