/*
 * Carries one order component row as an ECOMM_ORDER_COMPONENTS log with source "Ecomm". The row
 * pairs a component's name and value with the order it belongs to. A constructor sets LogStructure
 * once, the interface methods read static type and source, and PayloadToString defers to
 * MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class EcommOrderComponents : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        public EcommOrderComponents(EcommOrderComponentsStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// The row keeps both OrderId and OrderUuid, each set from its own parameter. Nothing
        /// checks that they refer to the same order, and either can be null.
        /// </summary>
        public EcommOrderComponents(string componentId = null, string name = null, string value = null,
            string orderId = null, string orderUuid = null, string createdAt = null, string updatedAt = null)
        {
            LogStructure = new EcommOrderComponentsStructure
            {
                ComponentId = componentId,
                Name = name,
                Value = value,
                OrderId = orderId,
                OrderUuid = orderUuid,
                CreatedAt = createdAt,
                UpdatedAt = updatedAt
            };
        }


        public static TypeEnum LogType = TypeEnum.ECOMM_ORDER_COMPONENTS;
        public static string Source = "Ecomm";
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }


        /// <summary>
        /// Value is a string, so numeric or structured component values pass through as whatever
        /// text the caller supplies.
        /// </summary>
        public class EcommOrderComponentsStructure : ILogStructure
        {
            public string ComponentId { get; set; }
            public string Name { get; set; }
            public string Value { get; set; }
            public string OrderId { get; set; }
            public string OrderUuid { get; set; }
            public string CreatedAt { get; set; }
            public string UpdatedAt { get; set; }
        }
    }
}
