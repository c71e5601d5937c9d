/*
 * Carries one order totals row as an ECOMM_ORDER_TOTALS log with source "Ecomm". The row holds an
 * order id, a single Totals string and two timestamps. Its payload text comes from
 * MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class EcommOrderTotals : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        public EcommOrderTotals(EcommOrderTotalsStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Totals is one string, so any breakdown of several amounts must already be packed into
        /// that text by the caller. Omitted values stay null.
        /// </summary>
        public EcommOrderTotals(string orderId = null, string totals = null, string createdAt = null,
            string updatedAt = null)
        {
            LogStructure = new EcommOrderTotalsStructure
            {
                OrderId = orderId,
                Totals = totals,
                CreatedAt = createdAt,
                UpdatedAt = updatedAt
            };
        }


        public static TypeEnum LogType = TypeEnum.ECOMM_ORDER_TOTALS;
        public static string Source = "Ecomm";
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }


        /// <summary>
        /// All four fields are settable strings, read through LogStructure after a cast to this
        /// type.
        /// </summary>
        public class EcommOrderTotalsStructure : ILogStructure
        {
            public string OrderId { get; set; }
            public string Totals { get; set; }
            public string CreatedAt { get; set; }
            public string UpdatedAt { get; set; }
        }
    }
}
