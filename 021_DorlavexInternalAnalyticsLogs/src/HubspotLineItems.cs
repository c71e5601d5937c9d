/*
 * Wraps one HubSpot line-item record as an event-log entry. Either constructor fills LogStructure
 * once. GetLogType and GetSource return static values that every instance shares, and
 * PayloadToString turns the stored structure into text.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class HubspotLineItems : INoOrganisationEventLog
    {
        public static TypeEnum LogType = TypeEnum.HUBSPOT_LINE_ITEM;
        public static string Source = "HubSpot";

        /// <summary>
        /// Plain property bag used as the payload. Nothing here parses or checks values, so
        /// amounts, quantities, dates and the archived flag stay as the caller's text, and any
        /// property left unset is null.
        /// </summary>
        public class HubspotLineItemsStructure : ILogStructure
        {
            public string DealId { get; set; }
            public string LineItemId { get; set; }
            public string Amount { get; set; }
            public string Createdate { get; set; }
            public string Hs_arr { get; set; }
            public string Hs_lastmodifieddate { get; set; }
            public string Hs_mrr { get; set; }
            public string Hs_object_id { get; set; }
            public string Name { get; set; }
            public string Quantity { get; set; }
            public string Recurringbillingfrequency { get; set; }
            public string LineItemCreatedAt { get; set; }
            public string LineItemUpdatedAt { get; set; }
            public string Archived { get; set; }
        }

        public TypeEnum GetLogType() => LogType;
        public string GetSource() => Source;

        /// <summary>
        /// Keeps the caller's structure object itself rather than a copy, so later edits through
        /// the caller's reference appear in the next payload.
        /// </summary>
        public HubspotLineItems(HubspotLineItemsStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Every argument is optional, so new HubspotLineItems() with no arguments builds a
        /// structure whose fourteen properties are all null.
        /// </summary>
        public HubspotLineItems(
            string dealId = null,
            string lineItemId = null,
            string amount = null,
            string createdate = null,
            string hs_arr = null,
            string hs_lastmodifieddate = null,
            string hs_mrr = null,
            string hs_object_id = null,
            string name = null,
            string quantity = null,
            string recurringbillingfrequency = null,
            string lineItemCreatedAt = null,
            string lineItemUpdatedAt = null,
            string archived = null)
        {
            LogStructure = new HubspotLineItemsStructure
            {
                DealId = dealId,
                LineItemId = lineItemId,
                Amount = amount,
                Createdate = createdate,
                Hs_arr = hs_arr,
                Hs_lastmodifieddate = hs_lastmodifieddate,
                Hs_mrr = hs_mrr,
                Hs_object_id = hs_object_id,
                Name = name,
                Quantity = quantity,
                Recurringbillingfrequency = recurringbillingfrequency,
                LineItemCreatedAt = lineItemCreatedAt,
                LineItemUpdatedAt = lineItemUpdatedAt,
                Archived = archived
            };
        }

        public ILogStructure LogStructure { get; }
        /// <summary>
        /// Hands the stored structure object to MetricsLogger.PayloadToString when called, so the
        /// text is built from its values at that moment.
        /// </summary>
        public string PayloadToString() => MetricsLogger.PayloadToString(LogStructure);
    }
}
