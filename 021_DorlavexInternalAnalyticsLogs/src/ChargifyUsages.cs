/*
 * Logs one usage record for a subscription component, storing its thirteen fields as strings in a
 * nested structure. A constructor sets the fixed LogStructure reference, GetLogType and GetSource
 * return shared statics, and PayloadToString passes the structure to
 * MetricsLogger.PayloadToString.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    public class ChargifyUsages : INoOrganisationEventLog
    {
        /// <summary>
        /// Static and assignable, so changing it affects every ChargifyUsages instance.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.CHARGIFY_USAGES;
        public static string Source = "Chargify";
        public TypeEnum GetLogType()
        {
            return LogType;
        }
        public string GetSource()
        {
            return Source;
        }
        //Standard Logging Structure
        public class ChargifyUsagesStructure : ILogStructure
        {
            /// <summary>
            /// Unlike the other record structures in this namespace, this one has no site fields.
            /// DedupId is only stored; nothing in this class uses it to detect duplicates.
            /// </summary>
            public string DedupId { get; set; }
            public string SubscriptionId { get; set; }
            public string ComponentId { get; set; }
            /// <summary>
            /// UnitBalance and AllocatedQuantity are quantities kept as text, so "3" and "3.0" are
            /// different stored values.
            /// </summary>
            public string UnitBalance { get; set; }
            public string AllocatedQuantity { get; set; }
            public string PricingScheme { get; set; }
            public string Name { get; set; }
            public string Kind { get; set; }
            public string UnitName { get; set; }
            public string AmountInCents { get; set; }
            public string PricePointId { get; set; }
            public string UsageId { get; set; }
            public string UpdatedAt { get; set; }
        }
        /// <summary>
        /// Stores the given object by reference, so later edits to it change this entry's payload.
        /// </summary>
        public ChargifyUsages(ChargifyUsagesStructure properties)
        {
            this.LogStructure = properties;
        }
        /// <summary>
        /// Omitted arguments become null, so new ChargifyUsages(subscriptionId: "42") leaves the
        /// other twelve properties null.
        /// </summary>
        public ChargifyUsages(string dedupId = default(string), string subscriptionId = default(string), string componentId = default(string), string unitBalance = default(string), string allocatedQuantity = default(string), string pricingScheme = default(string), string name = default(string), string kind = default(string), string unitName = default(string), string amountInCents = default(string), string pricePointId = default(string), string usageId = default(string), string updatedAt = default(string))
        {
            this.LogStructure = new ChargifyUsagesStructure()
            {
                DedupId = dedupId,
                SubscriptionId = subscriptionId,
                ComponentId = componentId,
                UnitBalance = unitBalance,
                AllocatedQuantity = allocatedQuantity,
                PricingScheme = pricingScheme,
                Name = name,
                Kind = kind,
                UnitName = unitName,
                AmountInCents = amountInCents,
                PricePointId = pricePointId,
                UsageId = usageId,
                UpdatedAt = updatedAt
            };
        }

        //Enable standard log structure
        public ILogStructure LogStructure { get; }
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

    }
}
